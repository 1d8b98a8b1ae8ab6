namespace Talbevia.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using Calnolin;
    using Infrastructure;

    /// <summary>
    /// This machine's host as the app shows it. While the service runs (it holds the service
    /// lock), that is the service's host, as the service writes it to the ServiceState file;
    /// otherwise the host that the app runs itself, which is started and stopped from here.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class HostingProvider : INotifyPropertyChanged, IDisposable
    {
        private static readonly TimeSpan ServicePollPeriod = TimeSpan.FromSeconds(1);

        private readonly DesktopHostController _controller;
        private readonly Timer _serviceTimer;
        private ServiceState _serviceState;

        [ImportingConstructor]
        public HostingProvider(DesktopHostController controller)
        {
            _controller = controller;
            _controller.HostStateChanged += (sender, args) => OnHostChanged(nameof(HostState));
            _controller.HostEndPointsUpdated += (sender, args) => OnHostChanged(nameof(HostEndPoints));
            _controller.HostClientsUpdated += (sender, args) => OnHostChanged(nameof(HostClients));
            _controller.HostFailed += (sender, args) => HostFailed?.Invoke(this, args);

            UpdateServiceState(null);
            _serviceTimer = new Timer(UpdateServiceState, null, ServicePollPeriod, ServicePollPeriod);
        }

        public event EventHandler Disposing;

        public event EventHandler<HostErrorEventArgs> HostFailed;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsServiceRunning => _serviceState != null;

        /// <summary>
        /// The app's own host is Stopped until it is first started.
        /// </summary>
        public HostState HostState => _serviceState?.HostState ?? (_controller.IsInitialized ? _controller.HostState : HostState.Stopped);

        public IReadOnlyCollection<EndPoint> HostEndPoints => _serviceState?.HostEndPoints ?? _controller.HostEndPoints;

        public IReadOnlyCollection<HostClient> HostClients => _serviceState?.HostClients ?? _controller.HostClients;

        public void Dispose()
        {
            Disposing?.Invoke(this, EventArgs.Empty);
            _serviceTimer.Dispose();
        }

        /// <summary>
        /// The app's controller runs from its first start on; while it runs it holds the host lock.
        /// </summary>
        public Task StartHostAsync()
        {
            _controller.Initialize();
            return _controller.StartHostAsync();
        }

        public Task StopHostAsync()
        {
            return _controller.IsInitialized ? _controller.StopHostAsync() : Task.CompletedTask;
        }

        private static bool IsServiceLockHeld()
        {
            using (var serviceLock = Product.AcquireGlobalLock(MutexId.Service, TimeSpan.Zero))
            {
                return serviceLock == null;
            }
        }

        private void OnHostChanged(string propertyName)
        {
            if (!IsServiceRunning)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// When the service starts, the app's own host ends, so that the service can take the host
        /// lock.
        /// </summary>
        private void UpdateServiceState(object state)
        {
            ServiceState serviceState;
            try
            {
                serviceState = IsServiceLockHeld() ? ServiceState.ReadFromFile() ?? new ServiceState() : null;
            }
            catch (Exception)
            {
                return;
            }

            var previous = _serviceState;
            if (previous?.UpdateToken == serviceState?.UpdateToken && (previous == null) == (serviceState == null))
            {
                return;
            }

            _serviceState = serviceState;
            if (previous == null && serviceState != null)
            {
                _controller.Terminate();
            }

            foreach (var propertyName in new[] { nameof(IsServiceRunning), nameof(HostState), nameof(HostEndPoints), nameof(HostClients) })
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
