using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Talbevia.Common;
using Talbevia.Communication;
using Talbevia.Infrastructure;
using Xunit;

namespace Talbevia.Tests
{
    public class NotifierTests
    {
        [Fact]
        public async Task NotifierShowsTheLastListAndExitsWhenTold()
        {
            // A fresh data folder, so the Notifier log holds only this run.
            ServiceTests.NewDataFolder();
            var log = Path.Combine(SettingsHelper.GetSettingsFolder(Environment.SpecialFolder.CommonApplicationData), "Talbevia.Notifier.log");
            var notifier = new HostNotifierProcess(new RemoteProcessSettings());
            await notifier.StartAsync();

            HostClient Client(string address) => new HostClient(IPAddress.Parse(address));
            await notifier.UpdateClients(new HostClientCollection { Client("10.0.0.1") });
            await notifier.UpdateClients(new HostClientCollection { Client("10.0.0.2"), Client("10.0.0.3") });

            Assert.True(NetworkingTests.SpinWaitFor(() => HostTests.ReadShared(log).Contains("(10.0.0.3)")));
            var shown = HostTests.ReadShared(log).Split('\n').Last(l => l.Contains("Showing:"));
            Assert.Contains("(10.0.0.2), ", shown);
            Assert.DoesNotContain("10.0.0.1", shown);

            var process = notifier.Process;
            await notifier.StopAsync();
            // StopAsync returns only after the notifier process has exited.
            Assert.True(process.HasExited);
            Assert.Contains("Exiting", HostTests.ReadShared(log));
        }
    }
}
