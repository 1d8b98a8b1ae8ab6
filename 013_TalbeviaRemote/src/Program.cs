using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CommandLine;
using Talbevia.Common.Logging;
using Talbevia.Communication;
using NLog;
using NLog.Config;
using NLog.Targets;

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
        /// Logs to Logs/Talbevia.Remote.log in the folder named by TALBEVIA_DATA, else in the
        /// machine's application data folder.
        /// </summary>
        private static void SetupLogging(RemoteProcessOptions options)
        {
            var folder = Environment.GetEnvironmentVariable("TALBEVIA_DATA")
                         ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Talbevia");
            var configuration = new LoggingConfiguration();
            var file = new FileTarget("file") { FileName = Path.Combine(folder, "Logs", "Talbevia.Remote.log") };
            configuration.AddRule(LogLevel.FromOrdinal((int)options.Verbosity), LogLevel.Fatal, file);
            LogManager.Configuration = configuration;

            TalbeviaLogManager.SetLoggerFromNLog("Talbevia.Remote");
        }
    }
}
