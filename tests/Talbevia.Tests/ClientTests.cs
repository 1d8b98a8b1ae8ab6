using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Talbevia.Common.Security;
using Talbevia.Contracts;
using Talbevia.Contracts.DashboardStats;
using Xunit;
using static Talbevia.Tests.HostTests;
using static Talbevia.Tests.NetworkingTests;

namespace Talbevia.Tests
{
    public class ClientTests
    {
        private static Client Viewer(IPEndPoint host, Password password)
        {
            return new Client(new ClientSettings { RemoteEndPoint = host, SecuritySettings = new ClientSecuritySettings(password) });
        }

        [Fact]
        public async Task ViewerConnectsIsServedAndLeaves()
        {
            // Each run gets its own data folder through TALBEVIA_DATA, so the remote log read
            // below holds only this run's lines. The variable is process-wide, so it is set before
            // the host starts.
            var data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("TALBEVIA_DATA", data);
            var host = StartedHost(out var endPoint);
            var left = Source<ConnectionEventArgs>();
            host.ClientDisconnected += (s, e) => left.TrySetResult((ConnectionEventArgs)e);

            var client = Viewer(endPoint, HostPassword);
            var connected = Source<ClientConnectedEventArgs>();
            var displays = Source<DisplaysChangedEventArgs>();
            var dashboard = Source<DashboardUpdatedEventArgs>();
            // A plain flag rather than a source, because the test only checks at the end that
            // Failed never fired.
            var failed = false;
            client.ClientConnected += (s, e) => connected.TrySetResult(e);
            client.DisplaysChanged += (s, e) => displays.TrySetResult(e);
            client.DashboardUpdated += (s, e) => dashboard.TrySetResult(e);
            client.Failed += (s, e) => failed = true;
            await client.StartAsync();

            var descriptor = (await Within(connected.Task)).HostDescriptor;
            // The descriptor must advertise exactly these two capabilities. Any extra flag fails
            // the equality.
            Assert.Equal(HostCapabilities.SRTLowLatency | HostCapabilities.TCP, descriptor.Capabilities);
            Assert.Equal(@"\\.\DISPLAY1", (await Within(displays.Task)).Displays.Single().Name);
            Assert.Equal(new[] { IPAddress.Loopback }, await host.GetActiveConnectionsAsync());
            // The log line is written after connecting, so it is polled rather than read once.
            // Display 0 carries both video and audio over DP_SRTLL on loopback.
            Assert.True(SpinWaitFor(() => ReadShared(RemoteLog(data)).Contains("Add: display 0, video [DP_SRTLL 127.0.0.1:0 -> 127.0.0.1:0], audio [DP_SRTLL 127.0.0.1:0 -> 127.0.0.1:0]")));

            // The statistics are the receive engine's, read from its XML.
            var stats = (await Within(dashboard.Task)).Stats.Single();
            Assert.Equal(DashboardStatsType.Client, stats.Type);
            Assert.Equal(endPoint.Address.ToString(), stats.MachineName);
            // ToDictionary throws on a repeated name, so two string values named alike in the
            // group fail the test.
            var values = stats.Groups.Single().Values.OfType<StringValue>().ToDictionary(v => v.Name, v => v.Value);
            Assert.Equal("DP_SRTLL 127.0.0.1:0 -> 127.0.0.1:0", values["Video"]);
            Assert.Equal("Started", values["State"]);

            // After a normal stop the host reports the loopback viewer as leaving and lists no
            // connection. Failed must not have fired on the way.
            await client.StopAsync();
            Assert.Equal(IPAddress.Loopback, (await Within(left.Task)).Address);
            Assert.Empty(await host.GetActiveConnectionsAsync());
            Assert.False(failed);
            await host.StopAsync();
            host.Dispose();
        }

        [Fact]
        public async Task ViewerWithAWrongPasswordFails()
        {
            var host = StartedHost(out var endPoint);
            var client = Viewer(endPoint, Password.Create("wrong"));
            var failed = Source<ErrorEventArgs>();
            var connected = false;
            client.Failed += (s, e) => failed.TrySetResult(e);
            client.ClientConnected += (s, e) => connected = true;
            await client.StartAsync();

            // The message is compared verbatim. The refused viewer must never see ClientConnected,
            // and the host must hold no connection.
            Assert.Equal("Access denied", (await Within(failed.Task)).GetException().Message);
            Assert.False(connected);
            Assert.Empty(await host.GetActiveConnectionsAsync());
            // The client is still stopped after it failed, so StopAsync on a failed client must
            // not throw.
            await client.StopAsync();
            await host.StopAsync();
            host.Dispose();
        }

        [Fact]
        public async Task ViewerFailsWhenTheHostGoes()
        {
            var host = StartedHost(out var endPoint);
            var client = Viewer(endPoint, HostPassword);
            var connected = Source<ClientConnectedEventArgs>();
            var failed = Source<ErrorEventArgs>();
            client.ClientConnected += (s, e) => connected.TrySetResult(e);
            client.Failed += (s, e) => failed.TrySetResult(e);
            await client.StartAsync();
            // Waiting for the connection first makes sure the failure below comes from the host
            // stopping, not from connecting.
            await Within(connected.Task);

            await host.StopAsync();
            Assert.Equal("The connection is closed", (await Within(failed.Task)).GetException().Message);
            await client.StopAsync();
            host.Dispose();
        }
        [Fact]
        public async Task ViewerConnectsOverWebRtcForWebRtcMedia()
        {
            var data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Environment.SetEnvironmentVariable("TALBEVIA_DATA", data);
            var signaling = new Signaling.Server(0);
            signaling.Start();
            // One settings object for host and client, so both reach the same signaling server.
            var signalingSettings = new WebRtcSignalingSettings { SignalingServer = new WebRtcSignalingSettings.SignalingServerSettings { Url = signaling.Url } };
            // This host has no TCP end point, only the WebRTC id "host", which the client names as
            // its remote end point.
            var host = new Host(new HostSettings { WebRtcEndPoint = new WebRtcEndPoint("host"), WebRtcSignalingSettings = signalingSettings, SecuritySettings = new HostSecuritySettings(new[] { HostPassword }) });
            await host.StartAsync();

            var client = new Client(new ClientSettings
            {
                RemoteEndPoint = new WebRtcEndPoint("host"),
                WebRtcSignalingSettings = signalingSettings,
                SecuritySettings = new ClientSecuritySettings(HostPassword),
                MediaSettings = new MediaSettings { PipelineType = PipelineType.WebRTC }
            });
            var connected = Source<ClientConnectedEventArgs>();
            client.ClientConnected += (s, e) => connected.TrySetResult(e);
            await client.StartAsync();

            // The signaling stand-in relays the connection, so native media is not offered.
            Assert.Equal(new[] { PipelineType.WebRTC }, (await Within(connected.Task)).SupportedPipelines);
            // Only the prefix up to the arrow is matched; what follows it is not checked.
            Assert.True(SpinWaitFor(() => ReadShared(RemoteLog(data)).Contains("Add: display 0, video [DP_RTC host -> ")));
            // Even over WebRTC the host lists the viewer by its loopback address.
            Assert.Equal(new[] { IPAddress.Loopback }, await host.GetActiveConnectionsAsync());
            await client.StopAsync();
            await host.StopAsync();
            host.Dispose();
            signaling.Dispose();
        }
    }
}
