extern alias app;

using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Talbevia.Common.Logging;
using Talbevia.Contracts;
using Talbevia.Infrastructure;
using Talbevia.Common.Security;
using Talbevia.Infrastructure.Settings;
using app::Talbevia.Models;
using Constants = app::Talbevia.Constants;
using Calnolin.Application;
using Calnolin.Application.Settings.Serializers;
using Calnolin.Application.Settings.Vaults;
using Xunit;
using static Talbevia.Tests.NetworkingTests;
using static Talbevia.Tests.ServiceTests;

namespace Talbevia.Tests
{
    /// <summary>
    /// The desktop app's parts that load without WPF.
    /// </summary>
    public class DesktopAppTests
    {
        /// <summary>
        /// The app's parts, composed as the app composes them, over the settings of a folder of its own.
        /// </summary>
        private static CompositionContainer Compose(out int port, params System.Type[] parts)
        {
            // The port is whatever NewDataFolder returns; the hosting tests expect the app to
            // listen on it.
            port = NewDataFolder();
            // The settings mapper is set up once a process: the service's provider does it.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Service.Providers.ServiceProvider).TypeHandle);
            // The two settings parts are always added, so callers pass only the parts under test.
            var container = new CompositionContainer(new TypeCatalog(parts.Concat(new[] { typeof(CommonSettingsProvider), typeof(PasswordProvider) })));
            // Exported for the parts that import a logger.
            container.ComposeExportedValue(TalbeviaLogManager.WrapLogger(nameof(DesktopAppTests)));
            // Loaded before returning, so the parts read the folder's settings from the start.
            container.GetExportedValue<CommonSettingsProvider>().Load();
            return container;
        }

        [Fact]
        public void AppAndServiceKeepOneSettingsFile()
        {
            NewDataFolder();
            var common = new CommonSettingsProvider();
            common.Load();
            Assert.Equal(Configured, common.Settings.Section<HostSideSettings>().Password);
            // Nothing has changed yet, so there is nothing to discard.
            Assert.False(common.DiscardCommand.CanExecute(null));

            // Apply saves what the pages edit, nested values too, and the service loads it.
            common.Settings.Section<GeneralSettings>().Port = 5000;
            common.Settings.Section<ClientSideSettings>().NetworkSettings.SRTDelay = 300;
            Assert.True(common.ApplyCommand.CanExecute(null));
            common.ApplyCommand.Execute(null);
            // The service's own provider, with the XML serializer and the file vault, must read
            // the file the app wrote.
            var service = new ApplicationSettingsProvider<CommonSettings>(new XMLSerializer(), new FileVault(Common.SettingsHelper.GetSettingsFilePattern()));
            service.Load();
            Assert.Equal(5000, service.Settings.Section<GeneralSettings>().Port);
            // SRTDelay is unsigned, hence 300u.
            Assert.Equal(300u, service.Settings.Section<ClientSideSettings>().NetworkSettings.SRTDelay);

            // Discard reads the file again.
            common.Settings.Section<GeneralSettings>().Port = 6000;
            common.DiscardCommand.Execute(null);
            Assert.Equal(5000, common.Settings.Section<GeneralSettings>().Port);
            // Once the edits are discarded there is nothing left to apply.
            Assert.False(common.ApplyCommand.CanExecute(null));
        }

        [Fact]
        public void HistoryKeepsOnlyTheSavedPasswordsAcrossRestarts()
        {
            NewDataFolder();
            var local = new LocalSettingsProvider();
            local.Load();
            var history = new ConnectionsHistoryProvider(local);
            // Names match ignoring case: "REMOVED" removes "removed", and "SAVED" finds "saved".
            history.AddOrUpdate(new Connection("saved") { Password = Password.Create("a"), SavePassword = true }, true);
            history.AddOrUpdate(new Connection("unsaved") { Password = Password.Create("b") }, true);
            history.AddOrUpdate(new Connection("removed"), true);
            history.Remove(new Connection("REMOVED"));
            local.Save();

            var reloaded = new LocalSettingsProvider();
            reloaded.Load();
            history = new ConnectionsHistoryProvider(reloaded);
            Assert.True(history.TryGet("SAVED", out var saved));
            Assert.Equal(Password.Create("a"), saved.Password);
            Assert.True(history.TryGet("unsaved", out var unsaved));
            // The unsaved entry survives the reload, but its password comes back empty because
            // SavePassword was false.
            Assert.Equal(Password.Empty, unsaved.Password);
            Assert.False(history.TryGet("removed", out _));
        }

        [Fact]
        public async Task AppHostsWhileTheServiceDoesNotAndListsTheViewer()
        {
            var container = Compose(out var port, typeof(HostingProvider), typeof(DesktopHostController));
            var provider = container.GetExportedValue<HostingProvider>();
            var changes = new ConcurrentQueue<string>();
            provider.PropertyChanged += (s, e) => changes.Enqueue(e.PropertyName);
            // The service is not running, so the app hosts on its own.
            Assert.False(provider.IsServiceRunning);
            Assert.Equal(HostState.Stopped, provider.HostState);

            await provider.StartHostAsync();
            Assert.True(SpinWaitFor(() => provider.HostState == HostState.Started && provider.HostEndPoints.Any()));
            // The listed end point is the machine's DNS name with the folder's port, not loopback.
            Assert.Equal(new DnsEndPoint(Dns.GetHostName(), port), provider.HostEndPoints.Single());

            var viewer = new Client(new ClientSettings { RemoteEndPoint = new IPEndPoint(IPAddress.Loopback, port), SecuritySettings = new ClientSecuritySettings(Configured) });
            await viewer.StartAsync();
            Assert.True(SpinWaitFor(() => provider.HostClients.Any()));
            Assert.Equal(IPAddress.Loopback, provider.HostClients.Single().Address);
            // Adding a viewer raises PropertyChanged for HostClients.
            Assert.Contains(nameof(HostingProvider.HostClients), changes);

            await viewer.StopAsync();
            await provider.StopHostAsync();
            Assert.Equal(HostState.Stopped, provider.HostState);
            container.Dispose();
        }

        [Fact]
        public async Task PropagatorsSettingsReachTheHost()
        {
            var container = Compose(out var port, typeof(ConnectionPropagator), typeof(ConnectionsHistoryProvider), typeof(LocalSettingsProvider), typeof(DashboardStatsProvider));
            // The host listens on loopback at the folder's port, which the propagator's settings
            // must name.
            var host = new Host(new HostSettings { TcpEndPoint = new IPEndPoint(IPAddress.Loopback, port), SecuritySettings = new HostSecuritySettings(new[] { HostTests.HostPassword }) });
            await host.StartAsync();
            var propagator = container.GetExportedValue<ConnectionPropagator>();

            var viewer = new Client(propagator.CreateClientSettings(new Connection("127.0.0.1") { Password = HostTests.HostPassword }, null));
            var connected = Source<ClientConnectedEventArgs>();
            viewer.ClientConnected += (s, e) => connected.TrySetResult(e);
            await viewer.StartAsync();
            await Within(connected.Task);
            // The host lists the viewer once its write of the authorization result has completed.
            Assert.True(SpinWaitFor(() => host.GetActiveConnectionsAsync().Result.Any()));
            Assert.Equal(new[] { IPAddress.Loopback }, await host.GetActiveConnectionsAsync());

            // A public host is named by its WebRTC id.
            Assert.Equal(new WebRtcEndPoint("id"), propagator.CreateClientSettings(new Connection("id" + Constants.HostNameConstants.PublicPostfix), null).RemoteEndPoint);

            await viewer.StopAsync();
            await host.StopAsync();
            host.Dispose();
            container.Dispose();
        }
    }
}
