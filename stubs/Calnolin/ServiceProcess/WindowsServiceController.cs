// Stand-in for the application framework (Calnolin.ServiceProcess): installs, uninstalls, starts, stops and
// restarts a Windows service through the service control manager. That manager is a host program, not here: this
// stand-in keeps what it would hold, the service's installation (settings, credentials) and its state, as the
// commands set them.
using System;
using System.ServiceProcess;
using System.Threading.Tasks;
using Calnolin.Logging;
using Calnolin.Security.Principal;

namespace Calnolin.ServiceProcess
{
    public class WindowsServiceController
    {
        private readonly object _locker = new object();

        public string DefaultIdentifier { get; set; }

        public SystemCredentials DefaultCredentials { get; set; }

        public WindowsServiceSettings DefaultSettings { get; set; }

        public ILogger Logger { get; set; }

        /// <summary>
        /// The installed service's settings and account; null while it is not installed.
        /// </summary>
        public WindowsServiceSettings InstalledSettings { get; private set; }

        public SystemCredentials InstalledCredentials { get; private set; }

        public ServiceControllerStatus Status { get; private set; } = ServiceControllerStatus.Stopped;

        public bool CanServiceInstall(WindowsServiceSettings settings, SystemCredentials credentials)
        {
            return InstalledSettings == null && !string.IsNullOrEmpty(settings?.ServiceExecutablePath) && credentials != null;
        }

        public Task ServiceInstall(WindowsServiceSettings settings, SystemCredentials credentials)
        {
            return Run("install", () => CanServiceInstall(settings, credentials), () =>
            {
                InstalledSettings = settings;
                InstalledCredentials = credentials;
                Status = ServiceControllerStatus.Stopped;
            });
        }

        /// <summary>
        /// A running service is stopped before it is removed.
        /// </summary>
        public bool CanServiceUninstall() => InstalledSettings != null;

        public Task ServiceUninstall()
        {
            return Run("uninstall", CanServiceUninstall, () =>
            {
                Status = ServiceControllerStatus.Stopped;
                InstalledSettings = null;
                InstalledCredentials = null;
            });
        }

        public bool CanServiceStart() => InstalledSettings != null && Status == ServiceControllerStatus.Stopped;

        public Task ServiceStart() => Run("start", CanServiceStart, () => Status = ServiceControllerStatus.Running);

        public bool CanServiceStop() => InstalledSettings != null && Status == ServiceControllerStatus.Running;

        public Task ServiceStop() => Run("stop", CanServiceStop, () => Status = ServiceControllerStatus.Stopped);

        public bool CanServiceRestart() => CanServiceStop();

        public Task ServiceRestart(TimeSpan timeout) => Run("restart", CanServiceRestart, () => Status = ServiceControllerStatus.Running);

        private Task Run(string command, Func<bool> canRun, Action action)
        {
            return Task.Run(() =>
            {
                lock (_locker)
                {
                    if (!canRun())
                    {
                        throw new InvalidOperationException($"Service {DefaultIdentifier} cannot {command} now ({(InstalledSettings == null ? "not installed" : Status.ToString())}).");
                    }

                    action();
                    Logger?.Info($"Service {DefaultIdentifier}: {command} done, {(InstalledSettings == null ? "not installed" : Status.ToString())}");
                }
            });
        }
    }

    /// <summary>
    /// Gives the controller of the application's Windows service.
    /// </summary>
    public class WindowsServiceProvider
    {
        public WindowsServiceController Controller { get; protected set; }
    }
}
