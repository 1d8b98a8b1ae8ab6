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
            port = NewDataFolder();
            // The settings mapper is set up once a process: the service's provider does it.
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Service.Providers.ServiceProvider).TypeHandle);
            var container = new CompositionContainer(new TypeCatalog(parts.Concat(new[] { typeof(CommonSettingsProvider), typeof(PasswordProvider) })));
            container.ComposeExportedValue(TalbeviaLogManager.WrapLogger(nameof(DesktopAppTests)));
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
            Assert.False(common.DiscardCommand.CanExecute(null));

            // Apply saves what the pages edit, nested values too, and the service loads it.
            common.Settings.Section<GeneralSettings>().Port = 5000;
            common.Settings.Section<ClientSideSettings>().NetworkSettings.SRTDelay = 300;
            Assert.True(common.ApplyCommand.CanExecute(null));
            common.ApplyCommand.Execute(null);
            var service = new ApplicationSettingsProvider<CommonSettings>(new XMLSerializer(), new FileVault(Common.SettingsHelper.GetSettingsFilePattern()));
            service.Load();
            Assert.Equal(5000, service.Settings.Section<GeneralSettings>().Port);
            Assert.Equal(300u, service.Settings.Section<ClientSideSettings>().NetworkSettings.SRTDelay);

            // Discard reads the file again.
            common.Settings.Section<GeneralSettings>().Port = 6000;
            common.DiscardCommand.Execute(null);
            Assert.Equal(5000, common.Settings.Section<GeneralSettings>().Port);
            Assert.False(common.ApplyCommand.CanExecute(null));
        }

        [Fact]
        public void HistoryKeepsOnlyTheSavedPasswordsAcrossRestarts()
        {
            NewDataFolder();
            var local = new LocalSettingsProvider();
            local.Load();
            var history = new ConnectionsHistoryProvider(local);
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
            Assert.Equal(Password.Empty, unsaved.Password);
            Assert.False(history.TryGet("removed", out _));
        }
    }
}
