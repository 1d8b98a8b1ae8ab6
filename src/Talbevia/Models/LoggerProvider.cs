/*
 * Configures NLog-based logging once, in the constructor, then maps Prism's category-and-priority
 * log calls onto the resulting logger. Output goes to the debugger when one is attached, to a
 * freshly allocated console when CompositionApplication.IsDebugMode accepts the command-line
 * arguments, and always to a file in the common application data settings folder that is archived
 * daily.
 */
namespace Talbevia.Models
{
    using Common;
    using Common.Logging;
    using Calnolin.Composition;
    using Calnolin.Logging;
    using Calnolin.Logging.Extensions;
    using Infrastructure.Common;
    using Talbevia.Interop;
    using Microsoft.Practices.Prism.Logging;
    using NLog;
    using NLog.Targets;
    using System.Diagnostics;
    using System;

    internal sealed class LoggerProvider : ILoggerFacade
    {
        public LoggerProvider()
        {
            var commandLineArgs = Environment.GetCommandLineArgs();
            var isDebugMode = CompositionApplication.IsDebugMode(commandLineArgs);
            // Trace is NLog's lowest level, so every target receives every message.
            var minimumLogLevel = NLog.LogLevel.Trace;
            LoggerFactory.Setup(logConfiguration =>
            {
                // write early log messages in debugger if attached
                if (Debugger.IsAttached)
                    logConfiguration.ToDebugger(new TargetConfiguration { MinimumLogLevel = minimumLogLevel });

                if (isDebugMode)
                {
                    // AllocConsole gives the windowed process a console for the console target to
                    // write to.
                    Kernel32.AllocConsole();
                    logConfiguration.ToConsole(new TargetConfiguration { MinimumLogLevel = minimumLogLevel });
                }

                logConfiguration.ToFile(new FileConfiguration
                {
                    OutputDirectory = SettingsHelper.GetSettingsFolder(Environment.SpecialFolder.CommonApplicationData),
                    ArchiveEvery = FileArchivePeriod.Day,
                    MinimumLogLevel = minimumLogLevel
                });
            });
            TalbeviaLogManager.SetLoggerFromNLog("Talbevia");
            Logger = new NLogLoggerWrapper(TalbeviaLogManager.GetLogger());
            // Written on each construction, so it marks where a run's output begins in the log
            // file.
            Logger.Info("---------------------------------------------");
        }

        public Calnolin.Logging.ILogger Logger { get; }

        /// <summary>
        /// Debug with Low priority becomes Trace, and other Debug priorities become Debug.
        /// Exception with High priority becomes Fatal, and other Exception priorities become Error.
        /// Info and Warn map directly, and a category outside these cases writes nothing.
        /// </summary>
        public void Log(string message, Category category, Priority priority)
        {
            switch (category)
            {
                case Category.Debug:
                    if (priority == Priority.Low)
                        Logger.Trace(message);
                    else
                        Logger.Debug(message);
                    break;

                case Category.Exception:
                    if (priority == Priority.High)
                        Logger.Fatal(message);
                    else
                        Logger.Error(message);
                    break;

                case Category.Info:
                    Logger.Info(message);
                    break;

                case Category.Warn:
                    Logger.Warn(message);
                    break;
            }
        }
    }
}
