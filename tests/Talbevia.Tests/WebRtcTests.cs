using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Talbevia.Communication.Extensions;
using Talbevia.Contracts;
using Talbevia.Core.Interop;
using Talbevia.Networking;
using Talbevia.Networking.WebRtc;
using DotNetty.Transport.Channels;
using WebRTC.Link.Interop;
using Xunit;

namespace Talbevia.Tests
{
    public class WebRtcTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test gets its own
        /// signaling server, started here and disposed afterwards.
        /// </summary>
        private readonly Signaling.Server _signaling = new Signaling.Server(0);

        public WebRtcTests() => _signaling.Start();

        public void Dispose() => _signaling.Dispose();

        /// <summary>
        /// A new settings object is built on every access, so tests never share one.
        /// </summary>
        private WebRtcSignalingSettings.SignalingServerSettings Server => new WebRtcSignalingSettings.SignalingServerSettings { Url = _signaling.Url };

        private WebRtcSettings Settings(EndPoint local, EndPoint remote)
        {
            return new WebRtcSettings { LocalEndPoint = local, RemoteEndPoint = remote, SignalingSettings = new WebRtcSignalingSettings { SignalingServer = Server } };
        }

        [Fact]
        public async Task ListenerAndClientExchangeContractsThroughTheIdAndCloseTogether()
        {
            var disconnected = NetworkingTests.Source<bool>();
            // The listener registers "host" with a second value; the client later reaches it
            // through the id alone.
            var listener = new WebRtcListener(Settings(new WebRtcEndPoint("host", "secret"), null), new Func<IChannelHandler>[]
            {
                () => new ConnectionCallbackDelegateHandler(c => Task.CompletedTask, c => { disconnected.TrySetResult(true); return Task.CompletedTask; }),
                () => new DataCallbackDelegateHandler<DisplaysInfo>((c, d) => c.WriteAndFlushAsync(new HostDescriptor(new Version(1, 2))))
            }, null);
            await listener.StartAsync();
            Assert.Equal("host", listener.LocalId);

            var received = new BlockingCollection<object>();
            var client = new WebRtcClient(Settings(null, new WebRtcEndPoint("host")), new Func<IChannelHandler>[]
            {
                () => new DataCallbackDelegateHandler<object>((c, d) => { received.Add(d); return Task.CompletedTask; })
            }, null);
            var channel = await client.StartAsync();
            // Both ends run on this machine, so the channel's remote address is the loopback
            // address.
            Assert.Equal(IPAddress.Loopback, ((IPEndPoint)channel.RemoteAddress).Address);

            // The client receives what the host sends, and nothing else.
            await channel.WriteAndFlushAsync(new DisplaysInfo());
            Assert.True(received.TryTake(out var reply, 10000));
            Assert.Equal(new Version(1, 2), Assert.IsType<HostDescriptor>(reply).AppVersion);

            await client.StopAsync();
            // Stopping the client must raise the listener's disconnect callback.
            Assert.True(await NetworkingTests.Within(disconnected.Task));
            await listener.StopAsync();
        }

        [Fact]
        public async Task FailedAcceptIsReportedAndDropsThePeer()
        {
            var settings = Settings(new WebRtcEndPoint("host"), null);
            // A short connect timeout makes the accept fail quickly when no data channel arrives.
            settings.ConnectTimeout = TimeSpan.FromMilliseconds(500);
            var listener = new WebRtcListener(settings, new Func<IChannelHandler>[0], null);
            var failed = NetworkingTests.Source<Exception>();
            listener.Failed += (s, e) => failed.TrySetResult(e.GetException());
            await listener.StartAsync();

            // A peer that connects but opens no data channel.
            var closed = NetworkingTests.Source<bool>();
            // A bare native peer, not a WebRtcClient, connects to the host and opens no data
            // channel, so the listener's accept can only time out.
            var peer = new Factory(new FactoryDependencies()).CreatePeer(new PeerConfig { SignalingConfig = new SignalingChannelConfig { Server = new SignalingServer { Url = _signaling.Url } } });
            peer.IceStateChanged += s => { if (s == PeerIceState.Closed) closed.TrySetResult(true); };
            peer.Bind("peer");
            peer.Connect(new Id("host", null));

            // The listener reports the failed accept as a TimeoutException and then closes the
            // peer, which the peer sees as the Closed ICE state.
            Assert.IsType<TimeoutException>(await NetworkingTests.Within(failed.Task));
            Assert.True(await NetworkingTests.Within(closed.Task));
            await listener.StopAsync();
        }

        [Fact]
        public async Task IdentifierManagerRegistersChecksAndResolvesIds()
        {
            var manager = new WebRtcIdentifierManager(Server);
            var alias = new WebRtcEndPoint("alias", "secret");
            Assert.Equal(alias, await manager.RegisterAsync(alias));
            await manager.CheckAsync(alias);
            // Resolving returns an endpoint equal to one built from the id alone.
            Assert.Equal(new WebRtcEndPoint("alias"), await manager.ResolveAsync(new WebRtcEndPoint("alias")));

            var unknown = new WebRtcEndPoint("nobody");
            // An id that was never registered fails both the check and the resolve, with "unknown"
            // in the message.
            Assert.Contains("unknown", (await Assert.ThrowsAnyAsync<Exception>(() => manager.CheckAsync(unknown))).Message);
            Assert.Contains("unknown", (await Assert.ThrowsAnyAsync<Exception>(() => manager.ResolveAsync(unknown))).Message);
        }

        [Fact]
        public void SignalingSettingsConvertToNative()
        {
            var native = new WebRtcSignalingSettings
            {
                SignalingServer = new WebRtcSignalingSettings.SignalingServerSettings { Url = "wss://signaling.test", Username = "user", Password = "pass" },
                IceServers = new List<WebRtcSignalingSettings.IceServerSettings>
                {
                    new WebRtcSignalingSettings.IceServerSettings { Urls = new List<string> { "stun:first.test", "stun:second.test" }, Username = "ice", Password = "word" }
                }
            }.ToNative();

            Assert.Equal(("wss://signaling.test", "user", "pass"), (native.SignalingServer.Url, native.SignalingServer.Username, native.SignalingServer.Password));
            // Settings with two URLs turn into a single native ICE server that carries only the
            // first URL.
            var ice = Assert.IsAssignableFrom<IIceServerSettings>(Assert.Single((IEnumerable<object>)native.IceServers));
            Assert.Equal(("stun:first.test", "ice", "word"), (ice.Url, ice.Username, ice.Password));
            Assert.Equal(new WebRtcEndPoint("peer"), new WebRtcEndPoint("peer", "token").ToNative().ToWebRtcEndPoint());

            // A negative connect timeout sets no limit: the most milliseconds that the signaling server is given.
            var channel = new WebRtcChannel();
            channel.Configuration.SetOption(WebRtcChannelOptions.SignalingSettings, new WebRtcSignalingSettings { SignalingServer = Server });
            // InfiniteTimeSpan is -1 ms.
            channel.Configuration.ConnectTimeout = System.Threading.Timeout.InfiniteTimeSpan;
            var config = new PeerConfig();
            // InitPeerConfig reads the signaling settings set on the channel configuration above.
            WebRtcChannel.InitPeerConfig(config, channel.Configuration);
            Assert.Equal(uint.MaxValue, config.SignalingConfig.Server.Timeout);
        }
    }
}
