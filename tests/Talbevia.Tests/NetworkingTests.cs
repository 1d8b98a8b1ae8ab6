using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Threading.Tasks;
using Talbevia.Common.Security;
using Talbevia.Communication.Contracts;
using Talbevia.Communication.Handlers;
using Talbevia.Contracts;
using Talbevia.Contracts.Handshake;
using Talbevia.Networking;
using Talbevia.Networking.Extensions;
using DotNetty.Buffers;
using DotNetty.Codecs;
using DotNetty.Transport.Channels;
using DotNetty.Transport.Channels.Embedded;
using Xunit;

namespace Talbevia.Tests
{
    public class NetworkingTests
    {
        /// <summary>
        /// Fails with "timed out" if the task has not finished within the limit (10 s by default).
        /// Awaiting it again gives its result or rethrows its exception.
        /// </summary>
        internal static async Task<T> Within<T>(Task<T> task, int milliseconds = 10000)
        {
            Assert.True(await Task.WhenAny(task, Task.Delay(milliseconds)) == task, "timed out");
            return await task;
        }

        /// <summary>
        /// Continuations run asynchronously. A TrySetResult made inside a pipeline callback
        /// therefore does not run the test's code inline on the event-loop thread.
        /// </summary>
        internal static TaskCompletionSource<T> Source<T>() => new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        private static TcpListener Listener(PasswordManager passwords, params Func<IChannelHandler>[] handlers)
        {
            return new TcpListener(new TcpSettings { LocalEndPoint = new IPEndPoint(IPAddress.Loopback, 0), PasswordManager = passwords }, handlers);
        }

        /// <summary>
        /// The client connects to whatever address the listener actually bound.
        /// </summary>
        private static TcpClient Client(IChannel listener, PasswordManager passwords, params Func<IChannelHandler>[] handlers)
        {
            return new TcpClient(new TcpSettings { RemoteEndPoint = listener.LocalAddress, PasswordManager = passwords }, handlers);
        }

        [Fact]
        public async Task ListenerAndClientExchangeContractsAndReportConnections()
        {
            var received = Source<HostDescriptor>();
            var connected = Source<bool>();
            var disconnected = Source<bool>();
            var error = Source<Exception>();
            // The error callback is added last, so an exception thrown by the ClientDescriptor
            // handler ahead of it reaches it.
            var listener = Listener(null,
                () => new ConnectionCallbackDelegateHandler(c => { connected.TrySetResult(true); return Task.CompletedTask; }, c => { disconnected.TrySetResult(true); return Task.CompletedTask; }),
                () => new DataCallbackDelegateHandler<DisplaysInfo>((c, d) => c.WriteAndFlushAsync(new HostDescriptor(new Version(1, 2)))),
                () => new DataCallbackDelegateHandler<ClientDescriptor>((c, d) => throw new InvalidOperationException("bad descriptor")),
                () => new ErrorCallbackHandler(new ErrorCallback(error)));
            var channel = await listener.StartAsync();
            var client = Client(channel, null, () => new DataCallbackDelegateHandler<HostDescriptor>((c, d) => { received.TrySetResult(d); return Task.CompletedTask; }));
            var clientChannel = await client.StartAsync();

            await clientChannel.WriteAndFlushAsync(new DisplaysInfo());
            // The listener answers DisplaysInfo with HostDescriptor 1.2, so getting 1.2 back shows
            // both directions work.
            Assert.Equal(new Version(1, 2), (await Within(received.Task)).AppVersion);
            Assert.True(await Within(connected.Task));
            await clientChannel.WriteAndFlushAsync(new ClientDescriptor());
            // An exception thrown inside a data callback reaches the error callback with its
            // message unchanged.
            Assert.Equal("bad descriptor", (await Within(error.Task)).Message);

            await client.StopAsync();
            Assert.True(await Within(disconnected.Task));
            await listener.StopAsync();
        }

        [Fact]
        public async Task RequestIsAnsweredThroughRequestContext()
        {
            var listener = Listener(null,
                () => new RequestCallbackHandler<ResolveAddressRequest, ResolveAddressRequest.Response>(new Resolver()));
            var client = Client(await listener.StartAsync(), null);
            await client.StartAsync();
            var context = await client.GetRequestContext();

            // The private endpoint comes back as sent. The public one is the remote address the
            // listener saw.
            var local = new IPEndPoint(IPAddress.Parse("10.0.0.5"), 4000);
            var response = await Within(context.RequestAsync<ResolveAddressRequest, ResolveAddressRequest.Response>(new ResolveAddressRequest(local)));
            Assert.Equal(local, response.PrivateEndPoint);
            // MapToIPv4 lets the check hold whether the address is reported as IPv4 or as
            // IPv4-mapped IPv6.
            Assert.Equal(IPAddress.Loopback, response.PublicEndPoint.Address.MapToIPv4());

            // A request type whose [Requestable] names another response is refused before anything is sent.
            await Assert.ThrowsAsync<ArgumentException>(() => context.RequestAsync<ResolveAddressRequest, ConnectRequest.Response>(new ResolveAddressRequest(local)));
            await client.StopAsync();
            await listener.StopAsync();
        }

        [Fact]
        public async Task AuthorizationGatesTheConnectionAndEncryptsWhatFollows()
        {
            // The listener accepts either password, and the client below uses the second.
            var passwords = new PasswordManager(new[] { Password.Create("first"), Password.Create("second") });
            var authorized = new ConcurrentQueue<IChannel>();
            var refused = Source<Exception>();
            var hostReceived = Source<DisplaysInfo>();
            var listener = Listener(passwords,
                () => new AuthorizationHandler(passwords, new AuthorizationCallback(authorized)),
                () => new DataCallbackDelegateHandler<DisplaysInfo>(async (c, d) =>
                {
                    hostReceived.TrySetResult(d);
                    await c.WriteAndFlushAsync(new HostDescriptor());
                    await c.WriteAndFlushAsync(new DisplaysInfo());
                }),
                () => new ErrorCallbackHandler(new ErrorCallback(refused)));
            var channel = await listener.StartAsync();

            var result = Source<AuthorizationResult>();
            var frames = new ConcurrentQueue<Tuple<Encryptors, object>>();
            // Only HostDescriptor and DisplaysInfo are expected in frames, so the
            // AuthorizationResult handler must not pass on what it consumes.
            var client = Client(channel, new PasswordManager(Password.Create("second")),
                () => new DataCallbackDelegateHandler<AuthorizationResult>((c, d) => { result.TrySetResult(d); return Task.CompletedTask; }),
                () => new DataCallbackDelegateHandler<object>((c, d) => { frames.Enqueue(Tuple.Create(Encryptors.None, d)); return Task.CompletedTask; }));
            var clientChannel = await client.StartAsync();
            var headers = new ConcurrentQueue<Encryptors>();
            // Placed right after the framer, the sniffer sees each whole frame before it is
            // decrypted or decoded. It is added before anything is written, so no frame is missed.
            clientChannel.Pipeline.AddAfter(nameof(MessageFramer), "headers", new HeaderSniffer(headers));

            await clientChannel.WriteAndFlushAsync(new AuthorizationData(Password.Create("second")));
            await Within(result.Task);
            // The authorized callback may complete after the result has reached the client, hence
            // the poll.
            Assert.True(SpinWaitFor(() => authorized.Count == 1));
            await clientChannel.WriteAndFlushAsync(new DisplaysInfo());
            await Within(hostReceived.Task);
            Assert.True(SpinWaitFor(() => frames.Count == 2));
            // AuthorizationResult and DisplaysInfo go encrypted; HostDescriptor is [IgnoreEncryption].
            Assert.Equal(new[] { Encryptors.AES, Encryptors.None, Encryptors.AES }, headers.ToArray());

            // A password the host does not accept is refused: nothing is authorized and no result comes back.
            var wrongResult = Source<AuthorizationResult>();
            var wrong = Client(channel, new PasswordManager(Password.Create("third")),
                () => new DataCallbackDelegateHandler<AuthorizationResult>((c, d) => { wrongResult.TrySetResult(d); return Task.CompletedTask; }));
            await (await wrong.StartAsync()).WriteAndFlushAsync(new AuthorizationData(Password.Create("third")));
            // A refusal reaches the error callback with a SecurityException as its inner
            // exception.
            Assert.IsType<SecurityException>((await Within(refused.Task)).InnerException);
            // Waits 300 ms to show that no AuthorizationResult arrives for the refused client.
            Assert.False(wrongResult.Task.Wait(300));
            Assert.Single(authorized);

            await wrong.StopAsync();
            await client.StopAsync();
            await listener.StopAsync();
        }

        [Fact]
        public async Task AggregatorStartsNodesAsOneAndStopsThemWhenOneFails()
        {
            // Both factory calls share this settings object. Changing LocalEndPoint later changes
            // where the factory binds.
            var first = new TcpSettings { LocalEndPoint = new IPEndPoint(IPAddress.Loopback, 0) };
            var nodes = new List<INetworkNode>();
            NetworkNodeFactory factory = (h, l) => { var node = new TcpListener(first, h, l); nodes.Add(node); return node; };
            // Two listeners on port 0 each get a port of their own, so both start.
            var aggregator = new NetworkNodeAggregator(new NetworkNodeAggregatorSettings { Factories = new List<NetworkNodeFactory> { factory, factory } }, new List<Func<IChannelHandler>>(), null);

            // The aggregator gives one channel for all nodes. It is active once all have started
            // and closed once they are stopped.
            var channel = await aggregator.StartAsync();
            Assert.True(channel.Active);
            await aggregator.StopAsync();
            Assert.False(channel.Open);

            // The second listener cannot bind where the first one listens: the start fails and the first is stopped too.
            var taken = await nodes[0].GetChannel();
            var occupied = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            occupied.Start();
            // The shared factory will now bind the port held here, so the second node cannot
            // start.
            first.LocalEndPoint = occupied.LocalEndpoint;
            nodes.Clear();
            var failing = new NetworkNodeAggregator(new NetworkNodeAggregatorSettings { Factories = new List<NetworkNodeFactory> { (h, l) => { var node = new TcpListener(new TcpSettings { LocalEndPoint = new IPEndPoint(IPAddress.Loopback, 0) }, h, l); nodes.Add(node); return node; }, factory } }, new List<Func<IChannelHandler>>(), null);
            await Assert.ThrowsAnyAsync<Exception>(() => failing.StartAsync());
            // nodes[0] is the port-0 listener that did start. The failure must have closed it.
            Assert.False((await nodes[0].GetChannel()).Open);
            occupied.Stop();
            Assert.False(taken.Open);
        }

        [Fact]
        public void DecodersAndCallbacksPassOnWhatFails()
        {
            // A type that no message is made of is refused; a decoder tells the pipeline rather than read on.
            var foreign = new MemoryStream();
            new BinaryFormatter().Serialize(foreign, new ArrayList { 1 });
            Assert.Throws<SerializationException>(() => BinaryEncoding.Decode(foreign.ToArray()));
            // In a pipeline the SerializationException surfaces wrapped in DotNetty's
            // DecoderException.
            Assert.Throws<DecoderException>(() => new EmbeddedChannel(new BinaryDecoder()).WriteInbound(Unpooled.WrappedBuffer(foreign.ToArray())));

            // A value cut short waits for the rest of its bytes.
            var descriptor = new byte[BinaryEncoding.GetSize(new HostDescriptor())];
            BinaryEncoding.Encode(new HostDescriptor(), descriptor);
            var decoder = new EmbeddedChannel(new BinaryDecoder());
            // After the first 10 bytes nothing is decoded, so WriteInbound returns false. The
            // remaining bytes complete the value. This needs the encoded HostDescriptor to be
            // longer than 10 bytes.
            Assert.False(decoder.WriteInbound(Unpooled.WrappedBuffer(descriptor, 0, 10)));
            Assert.True(decoder.WriteInbound(Unpooled.WrappedBuffer(descriptor, 10, descriptor.Length - 10)));
            Assert.IsType<HostDescriptor>(decoder.ReadInbound<object>());

            // A failure in the direct bytes callback surfaces as a DecoderException, like any
            // decoding failure.
            var direct = new EmbeddedChannel(new DirectBytesCallbacksHandler((c, b) => Task.FromException(new InvalidOperationException("callback"))));
            Assert.Throws<DecoderException>(() => direct.WriteInbound(Unpooled.WrappedBuffer(new byte[1])));

            // A bind that fails is reported as the failure, not as a channel.
            var source = Source<IChannel>();
            // Bind travels outbound from the tail, so the callback handler sees it before
            // FailingBind throws. It then fails the source with that exception.
            var failing = new EmbeddedChannel(new FailingBind(), new ChannelCallbackHandler(source));
            Assert.ThrowsAny<Exception>(() => failing.BindAsync(new IPEndPoint(IPAddress.Loopback, 0)).Wait());
            // The source ends faulted rather than with a channel, and the "bind" exception sits
            // inside its AggregateException.
            Assert.Equal("bind", source.Task.Exception?.InnerException?.Message);
        }

        private class FailingBind : ChannelHandlerAdapter
        {
            public override Task BindAsync(IChannelHandlerContext context, EndPoint localAddress) => throw new InvalidOperationException("bind");
        }

        /// <summary>
        /// Checks every 50 ms for up to 20 s; a closer loop would keep the files it reads locked.
        /// </summary>
        internal static bool SpinWaitFor(Func<bool> condition)
        {
            for (var watch = System.Diagnostics.Stopwatch.StartNew(); watch.ElapsedMilliseconds < 20000; System.Threading.Thread.Sleep(50))
            {
                if (condition()) return true;
            }

            // One last check after the deadline, so a condition that became true during the final
            // sleep still counts.
            return condition();
        }

        /// <summary>
        /// Logs the encryptor of each received frame and passes the frame on unchanged.
        /// </summary>
        private class HeaderSniffer : ChannelHandlerAdapter
        {
            private readonly ConcurrentQueue<Encryptors> _headers;

            public HeaderSniffer(ConcurrentQueue<Encryptors> headers) => _headers = headers;

            public override void ChannelRead(IChannelHandlerContext context, object message)
            {
                // The encryptor is the little-endian int at offset 4 of the frame. GetIntLE is an
                // absolute read, so the reader index, and with it the later decoding, is
                // untouched.
                _headers.Enqueue((Encryptors)((IByteBuffer)message).GetIntLE(4));
                context.FireChannelRead(message);
            }
        }

        /// <summary>
        /// Only the first exception is kept; later ones are dropped by TrySetResult.
        /// </summary>
        private class ErrorCallback : IErrorCallback
        {
            private readonly TaskCompletionSource<Exception> _error;

            public ErrorCallback(TaskCompletionSource<Exception> error) => _error = error;

            public Task OnExceptionCaughtAsync(IChannelHandlerContext context, Exception exception)
            {
                _error.TrySetResult(exception);
                return Task.CompletedTask;
            }
        }

        private class AuthorizationCallback : IAuthorizationCallback
        {
            private readonly ConcurrentQueue<IChannel> _authorized;

            public AuthorizationCallback(ConcurrentQueue<IChannel> authorized) => _authorized = authorized;

            public Task OnAuthorizedAsync(IChannelHandlerContext context)
            {
                _authorized.Enqueue(context.Channel);
                return Task.CompletedTask;
            }
        }

        private class Resolver : IRequestCallback<ResolveAddressRequest, ResolveAddressRequest.Response>
        {
            public Task<ResolveAddressRequest.Response> OnRequestReceiveAsync(IChannelHandlerContext context, ResolveAddressRequest request)
            {
                // The public endpoint is the remote address as this channel sees it.
                return Task.FromResult(new ResolveAddressRequest.Response(request.PrivateEndPoint, (IPEndPoint)context.Channel.RemoteAddress));
            }
        }
    }
}
