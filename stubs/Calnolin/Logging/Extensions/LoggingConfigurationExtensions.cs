// Stand-in for the application framework (Calnolin): the debugger, console and file targets of an NLog configuration.
using System;
using NLog.Config;
using NLog.Targets;

namespace Calnolin.Logging.Extensions
{
    public static class LoggingConfigurationExtensions
    {
        public static void ToDebugger(this LoggingConfiguration configuration, TargetConfiguration target)
        {
            Add(configuration, new DebuggerTarget("debugger"), target);
        }

        public static void ToConsole(this LoggingConfiguration configuration, TargetConfiguration target)
        {
            Add(configuration, new ConsoleTarget("console"), target);
        }

        /// <summary>
        /// Writes to the file, which is archived (a numbered copy kept beside it) each ArchiveEvery period. The file
        /// is opened for each write, so that programs logging to the same file (a second copy that fails to start,
        /// say) append to it instead of writing over each other.
        /// </summary>
        public static void ToFile(this LoggingConfiguration configuration, FileConfiguration target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));

            Add(configuration, new FileTarget("file") { FileName = target.GetFilePath(), ArchiveEvery = target.ArchiveEvery, KeepFileOpen = false }, target);
        }

        private static void Add(LoggingConfiguration configuration, Target target, TargetConfiguration settings)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            if (settings == null) throw new ArgumentNullException(nameof(settings));

            configuration.AddRule(settings.MinimumLogLevel, NLog.LogLevel.Fatal, target);
        }
    }
}
