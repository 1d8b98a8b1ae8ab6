// Stand-in for the application framework (Calnolin): sets up NLog for the process, and the settings of its targets.
using System;
using System.IO;
using System.Reflection;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Calnolin.Logging
{
    public static class LoggerFactory
    {
        /// <summary>
        /// Builds a new NLog configuration with the action (its targets, see Extensions) and puts it in force.
        /// </summary>
        public static void Setup(Action<LoggingConfiguration> configure)
        {
            if (configure == null) throw new ArgumentNullException(nameof(configure));

            var configuration = new LoggingConfiguration();
            configure(configuration);
            LogManager.Configuration = configuration;
        }
    }

    public class TargetConfiguration
    {
        public NLog.LogLevel MinimumLogLevel { get; set; } = NLog.LogLevel.Info;
    }

    public class FileConfiguration : TargetConfiguration
    {
        /// <summary>
        /// The folder of the log file; the program's own folder when not given.
        /// </summary>
        public string OutputDirectory { get; set; }

        public FileArchivePeriod ArchiveEvery { get; set; } = FileArchivePeriod.None;

        internal string GetFilePath()
        {
            var name = (Assembly.GetEntryAssembly() ?? typeof(FileConfiguration).Assembly).GetName().Name;

            return Path.Combine(OutputDirectory ?? AppDomain.CurrentDomain.BaseDirectory, name + ".log");
        }
    }
}
