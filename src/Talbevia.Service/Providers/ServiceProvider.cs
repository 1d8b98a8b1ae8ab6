/*
 * Implements the Windows service callbacks for the host: start, continue and resume-from-suspend
 * start the host, while stop, pause, shutdown and suspend stop it. Every public callback logs its
 * begin and end. Errors from starting or stopping the host are logged, not rethrown, so they do
 * not escape to the caller. Starting registers this object as the console-state notifier, attaches
 * host failure handlers and starts the controller under a lock; stopping detaches the handlers and
 * stops it. Console connect and disconnect sessions become lock-state notifications.
 */
namespace Talbevia.Service.Providers
{
    using System;
    using System.ComponentModel.Composition;
    using System.Reflection;
    using System.ServiceProcess;

    using Talbevia.Infrastructure;
    using Talbevia.Interaction;
    
    using Calnolin.ServiceProcess;
    using Calnolin.Logging;
    using Calnolin.Extensions;

    using Talbevia.Common.Logging;
    

    [Export(typeof(IServiceImplementation))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ServiceProvider : EventsNotifierBase, IServiceImplementationAdvanced
    {
        #region Constructors

        /// <summary>
        /// Runs once per process, before the first instance is created and thus before any Start
        /// call uses the host controller.
        /// </summary>
        static ServiceProvider()
        {
            SettingsAutoMapper.Initialize();
        }

        [ImportingConstructor]
        internal ServiceProvider(LoggerProvider loggerProvider)
        {
            // The shared logger is wrapped under the class name, which tags this class's entries.
            Logger = TalbeviaLogManager.WrapLogger(loggerProvider.Logger, typeof(ServiceProvider).Name);
            
            _hostLocker = new object();
        }

        #endregion

        #region Properties

        /// <summary>
        /// MEF fills this after the constructor returns, so it is null inside the constructor.
        /// Every method below that uses it assumes composition has finished.
        /// </summary>
        [Import]
        private IHostController HostController { get; set; }

        private ILogger Logger { get; }

        #endregion

        #region Methods
        
        public void Continue()
        {
            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' begin");

            try
            {
                StartHost();
            }
            catch (Exception exception)
            {
                Logger.Error("Continue error: " + exception.ExtractExceptionMessages());
            }

            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' end");
        }

        public void Pause()
        {
            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' begin");

            try
            {
                StopHost();
            }
            catch (Exception exception)
            {
                Logger.Error("Pause error: " + exception.ExtractExceptionMessages());
            }

            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' end");
        }

        public void Start()
        {
            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' begin");

            try
            {
                StartHost();
            }
            catch (Exception exception)
            {
                Logger.Error("Start error: " + exception.ExtractExceptionMessages());
            }

            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' end");
        }

        public void Stop()
        {
            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' begin");

            try
            {
                StopHost();
            }
            catch (Exception exception)
            {
                Logger.Error("Stop error: " + exception.ExtractExceptionMessages());
            }

            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' end");
        }

        /// <summary>
        /// Custom commands are logged and otherwise ignored.
        /// </summary>
        public void CustomCommand(int command)
        {
            Logger.Info($"'{MethodBase.GetCurrentMethod().Name}' begin: {command}");

            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' end");
        }

        /// <summary>
        /// Dispose only logs; it does not stop the host, which Stop or Shutdown do.
        /// </summary>
        public void Dispose()
        {
            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' begin");

            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' end");
        }

        public void Shutdown()
        {
            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' begin");

            try
            {
                StopHost();
            }
            catch (Exception exception)
            {
                Logger.Error("Shutdown error: " + exception.ExtractExceptionMessages());
            }

            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' end");
        }

        public void SessionChange(SessionChangeDescription description)
        {
            Logger.Info($"'{MethodBase.GetCurrentMethod().Name}' begin: {description.Reason} ({description.SessionId})");

            // Stays null for every other reason, such as session lock, unlock or logon, and then
            // no notification is sent.
            ConsoleState? state = null;

            switch (description.Reason)
            {
                // A session that connects to the console unlocks it; one that leaves locks it.
                case SessionChangeReason.ConsoleConnect:
                    state = ConsoleState.Unlocked;

                    break;
                case SessionChangeReason.ConsoleDisconnect:
                    state = ConsoleState.Locked;

                    break;
            }

            if (state != null)
            {
                FireStateChanged(state.Value, (uint)description.SessionId);
            }

            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' end");
        }

        /// <summary>
        /// Only Suspend and ResumeSuspend change the host, and the other listed statuses are
        /// ignored. An unlisted value throws, which the catch below logs. The return value is
        /// always false.
        /// </summary>
        public bool PowerEvent(PowerBroadcastStatus status)
        {
            Logger.Info($"'{MethodBase.GetCurrentMethod().Name}' begin: {status}");

            try
            {
                switch (status)
                {
                    case PowerBroadcastStatus.ResumeSuspend:
                        StartHost();
                        break;
                    case PowerBroadcastStatus.Suspend:
                        StopHost();
                        break;
                    case PowerBroadcastStatus.ResumeCritical:
                    case PowerBroadcastStatus.ResumeAutomatic:
                    case PowerBroadcastStatus.BatteryLow:
                    case PowerBroadcastStatus.OemEvent:
                    case PowerBroadcastStatus.PowerStatusChange:
                    case PowerBroadcastStatus.QuerySuspend:
                    case PowerBroadcastStatus.QuerySuspendFailed:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(status), status, null);
                }
            }
            catch (Exception exception)
            {
                Logger.Error("PowerEvent error: " + exception.ExtractExceptionMessages());
            }

            Logger.Info("'" + MethodBase.GetCurrentMethod().Name + "' end");

            return false;
        }

        /// <summary>
        /// Both HostFailed and HostBroken route here.
        /// </summary>
        private void OnHostError(object sender, HostErrorEventArgs args)
        {
            var exception = args.Error;

            // Example: a recoverable error logs "Host is failed and automatic recovery will be
            // attempted. Reason:" followed by the exception messages on a new line.
            var message = "Host is failed ";

            if (args.Recoverable)
            {
                message += "and automatic recovery will be attempted.";
            }
            else
            {
                message += "and service will be stopped!";
            }

            message += " Reason:\n" + exception.ExtractExceptionMessages();

            Logger.Error(message);

            // An unrecoverable host error ends the whole process with exit code -1. The exit runs
            // on another thread, after the host controller has ended: this handler runs on the
            // controller's loop, which nothing may wait for while the process exits.
            if (!args.Recoverable)
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    HostController.Free();
                    Environment.Exit(-1);
                });
            }
        }

        /// <summary>
        /// Handlers are attached on each start and removed on each stop. The lock keeps
        /// attach-and-start and detach-and-stop from interleaving if two callbacks overlap.
        /// </summary>
        private void StartHost()
        {
            ConsoleStateManager.Instance.ChangeNotifier(this);

            lock (_hostLocker)
            {
                HostController.HostFailed += OnHostError;
                HostController.HostBroken += OnHostError;

                HostController.StartHost();
            }
        }

        /// <summary>
        /// Detaching the handlers before stopping keeps a failure raised while the host stops from
        /// reaching OnHostError and ending the process.
        /// </summary>
        private void StopHost()
        {
            lock (_hostLocker)
            {
                HostController.HostFailed -= OnHostError;
                HostController.HostBroken -= OnHostError;

                HostController.StopHost();
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// Guards the attach/start and detach/stop sequences for this instance.
        /// </summary>
        private readonly object _hostLocker;

        #endregion
    }
}
