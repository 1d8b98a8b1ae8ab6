using System;
using System.Diagnostics;
using System.Threading;
using CommandLine;
using Talbevia.Common;
using Talbevia.Common.Logging;
using Talbevia.Communication;
using Calnolin.Logging;
using Calnolin.Logging.Extensions;

namespace Talbevia.Remote
{
    /// <summary>
    /// The helper that the host's ControllerProcess starts: it connects back to the host and feeds
    /// the grab engine the viewers' network entries until the host tells it to exit or goes away.
    /// </summary>
    public static class Program
    {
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

            SetupLogging(options);

            var exit = new ManualResetEventSlim();
            var client = new GrabEngineClient(options.Port);
            client.Exit += _ => exit.Set();

            client.StartAsync().Wait();
            exit.Wait();
            client.StopAsync().Wait();

            return 0;
        }

        /// <summary>
        /// Logs to Talbevia.Remote.log in the machine's settings folder, as the service does.
        /// </summary>
        private static void SetupLogging(RemoteProcessOptions options)
        {
            LoggerFactory.Setup(configuration => configuration.ToFile(new FileConfiguration
            {
                OutputDirectory = SettingsHelper.GetSettingsFolder(Environment.SpecialFolder.CommonApplicationData),
                MinimumLogLevel = NLog.LogLevel.FromOrdinal((int)options.Verbosity)
            }));

            TalbeviaLogManager.SetLoggerFromNLog("Talbevia.Remote");
        }
    }
}
