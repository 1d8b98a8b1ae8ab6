/*
 * Configures NLog once per container, as a shared MEF export, and exposes the resulting logger.
 * Its constructor sets up targets at Trace level: the debugger when one is attached, the console
 * in console mode, and a file archived daily in the common application data settings folder. It
 * then binds the Talbevia log manager to the "Talbevia.Service" logger and wraps it as a Calnolin
 * ILogger.
 */
namespace Talbevia.Service.Providers
{
    using System.ComponentModel.Composition;

    using Calnolin;
    using Calnolin.Logging;
    using Calnolin.Logging.Extensions;
    using Calnolin.Composition;

    using Talbevia.Common.Logging;
    using Talbevia.Common;

    using NLog.Targets;

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class LoggerProvider
    {
        #region Constructors

        public LoggerProvider()
        {
            NLog.LogLevel loggerLevel = NLog.LogLevel.Trace;


            LoggerFactory.Setup(delegate (NLog.Config.LoggingConfiguration logConfiguration)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    logConfiguration.ToDebugger(new TargetConfiguration
                    {
                        MinimumLogLevel = loggerLevel
                    });
                }

                if (Product.Current.IsConsoleApplication)
                {
                    logConfiguration.ToConsole(new TargetConfiguration
                    {
                        MinimumLogLevel = loggerLevel
                    });
                }

                logConfiguration.ToFile(new FileConfiguration
                {
                    OutputDirectory = SettingsHelper.GetSettingsFolder(System.Environment.SpecialFolder.CommonApplicationData),
                    ArchiveEvery = FileArchivePeriod.Day,
                    MinimumLogLevel = loggerLevel
                });
            });


            TalbeviaLogManager.SetLoggerFromNLog("Talbevia.Service");

            Logger = new NLogLoggerWrapper(TalbeviaLogManager.GetLogger());

            // The dashed line marks the start of a run in the log; Program writes the asterisk
            // line at its end.
            Logger.Info("---------------------------------------------");
        }

        #endregion

        #region Properties

        public Calnolin.Logging.ILogger Logger { get; }

        #endregion
    }
}
