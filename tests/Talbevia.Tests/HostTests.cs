using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Talbevia.Common.Security;
using Talbevia.Communication.Contracts;
using Talbevia.Contracts;
using Talbevia.Handlers;
using Talbevia.Networking;
using DotNetty.Transport.Channels;
using DotNetty.Transport.Channels.Embedded;
using Xunit;

namespace Talbevia.Tests
{
    /// <summary>
    /// Tests drive a real Host over loopback TCP, so each test starts its own host on a port the OS
    /// picks.
    /// </summary>
    public class HostTests
    {
        /// <summary>
        /// This is the second of the host's two accepted passwords, so a match against any listed
        /// password is enough to be let in.
        /// </summary>
        internal static readonly Password HostPassword = Password.Create("host password");

        /// <summary>
        /// Port 0 lets the OS choose a free port, and the real one is read back after start. Single
        /// asserts the host listens on exactly one endpoint.
        /// </summary>
        internal static Host StartedHost(out IPEndPoint endPoint)
        {
            var host = new Host(new HostSettings
            {
                TcpEndPoint = new IPEndPoint(IPAddress.Loopback, 0),
                SecuritySettings = new HostSecuritySettings(new[] { Password.Create("other"), HostPassword })
            });
            host.StartAsync().Wait();
            endPoint = (IPEndPoint)host.GetLocalEndPointsAsync().Result.Single();
            return host;
        }

        /// <summary>
        /// Every message the viewer receives is queued in arrival order, whatever its type.
        /// </summary>
        private static TcpClient Viewer(IPEndPoint host, Password password, ConcurrentQueue<object> received)
        {
            return new TcpClient(new TcpSettings { RemoteEndPoint = host, PasswordManager = new PasswordManager(password) },
                new Func<IChannelHandler>[] { () => new DataCallbackDelegateHandler<object>((c, m) => { received.Enqueue(m); return Task.CompletedTask; }) });
        }

        internal static MediaStream Stream(int port)
        {
            // Ports run from port to port+3. For 7000 the video goes 7000 -> 7001 over SRT and the
            // audio goes 7002 -> 7003 over UDP, as the expected log line reads.
            var entry = new IPMediaNetworkEntry(IPMediaProtocol.SRT, new IPEndPoint(IPAddress.Loopback, port), new IPEndPoint(IPAddress.Loopback, port + 1), "secret");
            var audio = new IPMediaNetworkEntry(IPMediaProtocol.UDP, new IPEndPoint(IPAddress.Loopback, port + 2), new IPEndPoint(IPAddress.Loopback, port + 3), "secret");
            return new MediaStream(new MediaSettings(), new MediaConnectionSettings(entry, audio), null);
        }

        internal static string RemoteLog(string data) => Path.Combine(data, "Talbevia.Remote.log");

        /// <summary>
        /// FileShare.ReadWrite lets the log be read while its writer still holds it open. A missing
        /// file gives an empty string, so a poll keeps waiting instead of throwing.
        /// </summary>
        internal static string ReadShared(string path)
        {
            if (!File.Exists(path)) return string.Empty;
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public async Task ViewerWithTheRightPasswordIsServedListedAndForgotten()
        {
            // A new folder per run keeps an earlier run's Remote log from satisfying the Contains
            // checks.
            var data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The variable is set before the host starts, so the Remote log is written into this
            // folder.
            Environment.SetEnvironmentVariable("TALBEVIA_DATA", data);
            var host = StartedHost(out var endPoint);
            var connected = NetworkingTests.Source<ConnectionEventArgs>();
            var disconnected = NetworkingTests.Source<ConnectionEventArgs>();
            // TrySetResult keeps only the first event. A later connect, such as the second viewer
            // below, does not throw.
            host.ClientConnected += (s, e) => connected.TrySetResult((ConnectionEventArgs)e);
            host.ClientDisconnected += (s, e) => disconnected.TrySetResult((ConnectionEventArgs)e);

            var received = new ConcurrentQueue<object>();
            var viewer = Viewer(endPoint, HostPassword, received);
            var channel = await viewer.StartAsync();
            await channel.WriteAndFlushAsync(new AuthorizationData(HostPassword));

            Assert.Equal(IPAddress.Loopback, (await NetworkingTests.Within(connected.Task)).Address);
            Assert.True(NetworkingTests.SpinWaitFor(() => received.OfType<DisplaysInfo>().Any()));
            // HostDescriptor must be the very first message the viewer gets, ahead of
            // DisplaysInfo.
            Assert.IsType<HostDescriptor>(received.First());
            Assert.Equal(@"\\.\DISPLAY1", received.OfType<DisplaysInfo>().Single().Displays.Single().Name);
            Assert.Equal(new[] { IPAddress.Loopback }, await host.GetActiveConnectionsAsync());

            // The viewer's streams reach the Remote helper, whose engine holds their entries.
            await channel.WriteAndFlushAsync(new ClientDescriptor(Stream(7000)));
            Assert.True(NetworkingTests.SpinWaitFor(() => ReadShared(RemoteLog(data)).Contains("Add: display 0, video [DP_SRT 127.0.0.1:7000 -> 127.0.0.1:7001], audio [DP_UDP 127.0.0.1:7002 -> 127.0.0.1:7003]")));

            await viewer.StopAsync();
            Assert.Equal(IPAddress.Loopback, (await NetworkingTests.Within(disconnected.Task)).Address);
            Assert.Empty(await host.GetActiveConnectionsAsync());
            // Disconnecting sends the helper a Remove for the same display with empty entries.
            Assert.True(NetworkingTests.SpinWaitFor(() => ReadShared(RemoteLog(data)).Contains("Remove: display 0, video [], audio []")));

            // Stopping the host closes its viewers and its listener.
            var secondReceived = new ConcurrentQueue<object>();
            // This viewer sends no authorization. Waiting for any message only makes sure its
            // channel is up before the host stops.
            var second = await Viewer(endPoint, HostPassword, secondReceived).StartAsync();
            Assert.True(NetworkingTests.SpinWaitFor(() => secondReceived.Any()));
            await host.StopAsync();
            Assert.True(second.CloseCompletion.Wait(5000));
            // The listener is closed as well, so a new connection fails.
            await Assert.ThrowsAnyAsync<Exception>(() => Viewer(endPoint, HostPassword, received).StartAsync());
            host.Dispose();
        }

        [Fact]
        public async Task ViewerWithAWrongPasswordIsRefused()
        {
            var host = StartedHost(out var endPoint);
            // ClientConnected must not fire for a refused viewer.
            var connected = false;
            host.ClientConnected += (s, e) => connected = true;

            var received = new ConcurrentQueue<object>();
            var channel = await Viewer(endPoint, Password.Create("wrong"), received).StartAsync();
            await channel.WriteAndFlushAsync(new AuthorizationData(Password.Create("wrong")));
            // A message sent after a refused authorization is answered with an Error too, which
            // makes two errors in all.
            await channel.WriteAndFlushAsync(new ClientDescriptor(Stream(7100)));

            Assert.True(NetworkingTests.SpinWaitFor(() => received.OfType<Error>().Count() == 2));
            Assert.Equal("Access denied", received.OfType<Error>().First().Exception.Message);
            Assert.False(connected);
            Assert.Empty(await host.GetActiveConnectionsAsync());
            Assert.DoesNotContain(received, m => m is DisplaysInfo || m is AuthorizationResult);
            await host.StopAsync();
            host.Dispose();
        }

        [Fact]
        public void WithoutALicenceViewerMessagesAreDropped()
        {
            var observer = new Observer();
            var errors = new ConcurrentQueue<Exception>();
            // The license handler comes before the error callback, so the error it raises reaches
            // that callback.
            var channel = new EmbeddedChannel(new LicenseHandler(observer), new ErrorCallbackHandler(new Errors(errors)));

            channel.WriteInbound(new ClientDescriptor());
            Assert.Null(channel.ReadInbound<object>());
            Assert.Equal("No license", errors.Single().Message);

            // No LicenseChanged is raised here, so the handler must read HasLicense on each
            // message for this one to pass.
            observer.HasLicense = true;
            channel.WriteInbound(new ClientDescriptor());
            Assert.IsType<ClientDescriptor>(channel.ReadInbound<object>());
        }

        /// <summary>
        /// Its LicenseChanged event is never raised, and HasLicense is set directly.
        /// </summary>
        private class Observer : ILicenseObserver
        {
            public bool HasLicense { get; set; }

            public event EventHandler<EventArgs> LicenseChanged;
        }

        private class Errors : IErrorCallback
        {
            private readonly ConcurrentQueue<Exception> _errors;

            public Errors(ConcurrentQueue<Exception> errors) => _errors = errors;

            public Task OnExceptionCaughtAsync(IChannelHandlerContext context, Exception exception)
            {
                _errors.Enqueue(exception);
                return Task.CompletedTask;
            }
        }
    }
}
