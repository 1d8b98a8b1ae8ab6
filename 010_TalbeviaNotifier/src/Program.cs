using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommandLine;
using Talbevia.Common;
using Talbevia.Common.Logging;
using Talbevia.Communication;
using Calnolin.Logging;
using Calnolin.Logging.Extensions;

namespace Talbevia.Notifier
{
    /// <summary>
    /// The notifier that the host controller starts in the user's session while viewers are
    /// connected: it shows who they are until the host tells it to exit or goes away.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (!(Parser.Default.ParseArguments<RemoteProcessOptions>(args) is Parsed<RemoteProcessOptions> parsed))
            {
                return 1;
            }

            var options = parsed.Value;

            if (options.Debug)
            {
                Debugger.Launch();
            }

            LoggerFactory.Setup(configuration => configuration.ToFile(new FileConfiguration
            {
                OutputDirectory = SettingsHelper.GetSettingsFolder(Environment.SpecialFolder.CommonApplicationData),
                MinimumLogLevel = NLog.LogLevel.FromOrdinal((int)options.Verbosity)
            }));
            TalbeviaLogManager.SetLoggerFromNLog("Talbevia.Notifier");

            using (var window = new ClientsWindow())
            {
                var client = new ClientsClient(options.Port, window);
                client.Exit += _ => window.BeginInvoke(new Action(window.Close));
                window.Shown += async (sender, e) => await client.StartAsync();

                Application.Run(window);

                client.StopAsync().Wait();
            }

            return 0;
        }
    }
}
