/*
 * Command-line options a helper process parses: a debug flag, the required port to connect back
 * to, and log verbosity. These match the arguments RemoteProcess builds. Setup turns the arguments
 * into options and then sets up file logging before returning them.
 */
using System;
using System.Diagnostics;
using CommandLine;
using Talbevia.Common;
using Talbevia.Common.Logging;
using Calnolin.Logging;
using Calnolin.Logging.Extensions;

namespace Talbevia.Communication
{
    public class RemoteProcessOptions
    {
        public RemoteProcessOptions()
        {
            Debug = false;
            // Trace applies when no -v flag is given.
            Verbosity = LogLevel.Trace;
        }

        [Option('d', "debug", Required = false, HelpText = "Force to attach debugger to remote process")]
        public bool Debug { get; set; }

        /// <summary>
        /// Required: without it parsing fails and Setup returns null.
        /// </summary>
        [Option('p', "port", Required = true, HelpText = "Port of the TCP socket to internal communication")]
        public int Port { get; set; }

        [Option('v', "verbosity", Required = false, HelpText = "Logger verbosity")]
        public LogLevel Verbosity { get; set; }

        /// <summary>
        /// A helper's start: parses its arguments (null when they do not parse), attaches the
        /// debugger when asked, and logs to the named log in the machine's settings folder, as the
        /// service does.
        /// </summary>
        public static RemoteProcessOptions Setup(string[] args, string loggerName)
        {
            if (!(Parser.Default.ParseArguments<RemoteProcessOptions>(args) is Parsed<RemoteProcessOptions> parsed))
            {
                return null;
            }

            var options = parsed.Value;

            if (options.Debug)
            {
                Debugger.Launch();
            }

            // The verbosity is converted by its numeric value, so each LogLevel maps to the NLog
            // level with the same ordinal.
            LoggerFactory.Setup(configuration => configuration.ToFile(new FileConfiguration
            {
                OutputDirectory = SettingsHelper.GetSettingsFolder(Environment.SpecialFolder.CommonApplicationData),
                MinimumLogLevel = NLog.LogLevel.FromOrdinal((int)options.Verbosity)
            }));
            TalbeviaLogManager.SetLoggerFromNLog(loggerName);

            return options;
        }
    }
}
