using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading.Tasks;
using Talbevia.Common.DeviceEnumerators;
using Talbevia.Common.Extensions;
using Talbevia.Common.Logging;
using Talbevia.Communication;
using Talbevia.Communication.Extensions;
using Talbevia.Communication.Handlers;
using Talbevia.Contracts;
using Talbevia.Handlers;
using Talbevia.Networking;
using Talbevia.Networking.Extensions;
using Talbevia.Networking.WebRtc;
using Calnolin.Extensions;
using DotNetty.Transport.Channels;
using Nito.AsyncEx;

namespace Talbevia
{
    /// <summary>
    /// Hosts this machine's screen for viewers: listens on the TCP and WebRTC end points it is
    /// given, lets in the viewers that authorize with one of the host's passwords while a licence
    /// is held, and keeps the Remote helper's destinations in step with the viewers' descriptors.
    /// </summary>
    public class Host : CommunicationNodeBase, IConnectionCallback, IAuthorizationCallback, IDataCallback<ClientDescriptor>, IErrorCallback
    {
        private readonly ChannelGroup _channels;
        private readonly AsyncLock _channelsLock;
        private readonly ControllerProcess _controller;
        private readonly LicenseObserver _licenseObserver;
        private readonly PasswordManager _passwordManager;
        private readonly HostSettings _settings;
        private volatile bool _stopping;

        public Host(HostSettings settings)
        {
            HostSettings.ValidateSettings(settings);

            // The settings are validated before this line, so nothing is built from settings that
            // fail validation.
            _settings = settings.Clone<HostSettings>();
            // This one PasswordManager goes to every listener's settings and to
            // AuthorizationHandler.
            _passwordManager = new PasswordManager(_settings.SecuritySettings.Passwords);
            _channels = new ChannelGroup();
            _channelsLock = new AsyncLock();
            // The observer starts polling at once, so the licence is known by the time viewers come.
            _licenseObserver = new LicenseObserver();
            _controller = new ControllerProcess(new RemoteProcessSettings(), null);
        }

        /// <summary>
        /// Raised when a listener closes while the host is running: it can no longer host.
        /// </summary>
        public event EventHandler Failed;

        /// <summary>
        /// Raised with ConnectionEventArgs when a viewer has authorized.
        /// </summary>
        public event EventHandler ClientConnected;

        /// <summary>
        /// Raised with ConnectionEventArgs when an authorized viewer has gone.
        /// </summary>
        public event EventHandler ClientDisconnected;

        /// <summary>
        /// Counts only viewers that have authorized. Channels still waiting for a password are
        /// tracked but left out.
        /// </summary>
        public async Task<IList<IPAddress>> GetActiveConnectionsAsync()
        {
            using (await _channelsLock.LockAsync())
            {
                return _channels.Values.Where(d => d.IsAuthorized).Select(d => ConnectionEventArgs.Create(d.Context.Channel).Address).ToList();
            }
        }

        public async Task<IEnumerable<EndPoint>> GetLocalEndPointsAsync()
        {
            var endPoints = new List<EndPoint>();

            foreach (var node in ((NetworkNodeAggregator)NetworkNode).Nodes)
            {
                var endPoint = (await node.GetChannel()).LocalAddress;
                endPoints.Add(endPoint is IPEndPoint ipEndPoint && (ipEndPoint.Address.Equals(IPAddress.Any) || ipEndPoint.Address.Equals(IPAddress.IPv6Any)) ? new DnsEndPoint(Dns.GetHostName(), ipEndPoint.Port) : endPoint);
            }

            return endPoints;
        }

        protected override INetworkNode CreateNetworkNode()
        {
            var factories = new List<NetworkNodeFactory>();

            // Each listener is created only when its end point is set.
            if (_settings.TcpEndPoint != null)
            {
                factories.Add((handlers, logger) => new TcpListener(new TcpSettings { LocalEndPoint = _settings.TcpEndPoint, PasswordManager = _passwordManager, ReuseAddress = true }, handlers, logger));
            }

            if (_settings.WebRtcEndPoint != null)
            {
                factories.Add((handlers, logger) => new WebRtcListener(new WebRtcSettings { LocalEndPoint = _settings.WebRtcEndPoint, SignalingSettings = _settings.WebRtcSignalingSettings, PasswordManager = _passwordManager }, handlers, logger));
            }

            // These are factories, not instances, so every channel gets its own handler objects.
            var channelHandlers = new List<Func<IChannelHandler>>
            {
                () => new LicenseHandler(_licenseObserver),
                () => new AuthorizationHandler(_passwordManager, this),
                () => new ConnectionCallbackHandler(this),
                () => new DataCallbackHandler<ClientDescriptor>(this),
                () => new ErrorCallbackHandler(this)
            };

            return new NetworkNodeAggregator(new NetworkNodeAggregatorSettings { Factories = factories }, channelHandlers, TalbeviaLogManager.WrapLogger(Logger, nameof(NetworkNode)));
        }

        protected override async Task OnStartedAsync()
        {
            // Reset here because OnStoppingAsync sets the flag and the host can be started again.
            _stopping = false;

            var listeners = new List<Task>();
            foreach (var node in ((NetworkNodeAggregator)NetworkNode).Nodes)
            {
                listeners.Add((await node.GetChannel()).CloseCompletion);
            }

            // The first listener to close raises Failed, and it does so only once. Closes while
            // stopping are ignored through _stopping.
            _ = Task.WhenAny(listeners).ContinueWith(_ =>
            {
                if (!_stopping)
                {
                    Logger.Error("A listener has closed");
                    Failed?.Invoke(this, EventArgs.Empty);
                }
            });

            // The Remote helper starts after the listeners are up. Grabber settings are queued
            // only once it has started.
            await _controller.StartAsync();
            _controller.EnqueueData(_settings.GrabberSettings);
        }

        protected override async Task OnStoppingAsync()
        {
            // Set before anything closes, so closes caused by stopping never raise Failed.
            _stopping = true;

            using (await _channelsLock.LockAsync())
            {
                // Closed under the lock, so no channel can be added to the group while it is being
                // closed.
                await _channels.CloseAsync();
            }

            // The helper is stopped only after every viewer channel is closed.
            await _controller.StopAsync();
        }

        protected override void OnDispose()
        {
            _controller.Free();
            _licenseObserver.Free();
        }

        public async Task OnChannelConnectedAsync(IChannelHandlerContext context)
        {
            using (await _channelsLock.LockAsync())
            {
                // Every channel is tracked from connection on, authorized or not. IsAuthorized and
                // ClientDescriptor are filled in later.
                _channels.Add(context.Channel.Id, new ChannelDescription(context));
            }

            // Goes in clear before authorization: the viewer learns whom it talks to.
            await context.WriteAndFlushAsync(new HostDescriptor());
        }

        public async Task OnChannelDisconnectedAsync(IChannelHandlerContext context)
        {
            ChannelDescription description;

            using (await _channelsLock.LockAsync())
            {
                // An unknown channel has nothing to undo.
                if (!_channels.TryGetValue(context.Channel.Id, out description))
                {
                    return;
                }

                _channels.Remove(context.Channel.Id);
            }

            // An unauthorized viewer never raised ClientConnected, so it raises no
            // ClientDisconnected either.
            if (!description.IsAuthorized)
            {
                return;
            }

            ClientDisconnected?.Invoke(this, ConnectionEventArgs.Create(context.Channel));

            // The destinations change only if this viewer had sent a descriptor.
            if (description.ClientDescriptor != null)
            {
                await UpdateDestinationsAsync();
            }
        }

        public async Task OnAuthorizedAsync(IChannelHandlerContext context)
        {
            using (await _channelsLock.LockAsync())
            {
                // The indexer throws KeyNotFoundException if the channel is not tracked.
                _channels[context.Channel.Id].IsAuthorized = true;
            }

            // Every enumerated display is reported as active. The query runs only at ToList below.
            var displays = DisplayDeviceEnumerator.Enumerate().Select(d => new Display
            {
                ID = d.ID,
                Name = d.Name,
                OrdinalNumber = d.OrdinalNumber,
                IsPrimary = d.IsPrimary,
                IsActive = true
            });

            await context.WriteAndFlushAsync(new DisplaysInfo { Displays = displays.ToList() });

            // Raised only after the viewer has been sent its displays.
            ClientConnected?.Invoke(this, ConnectionEventArgs.Create(context.Channel));
        }

        public async Task OnChannelDataReceiveAsync(IChannelHandlerContext context, ClientDescriptor data)
        {
            using (await _channelsLock.LockAsync())
            {
                // A later descriptor replaces the earlier one. It counts as a destination only
                // once the channel has authorized.
                _channels[context.Channel.Id].ClientDescriptor = data;
            }

            await UpdateDestinationsAsync();
        }

        /// <summary>
        /// Every error is told to the viewer as an Error, which goes in clear, so a viewer that is
        /// refused (a wrong password, no licence) learns why.
        /// </summary>
        public async Task OnExceptionCaughtAsync(IChannelHandlerContext context, Exception exception)
        {
            // Unwraps wrapper exceptions, such as decoder or aggregate ones, so the viewer sees
            // the innermost message.
            var cause = exception.GetBaseException();

            Logger.Warn($"Viewer {context.Channel.RemoteAddress}: {cause.Message}");

            // A SecurityException, such as a refused password, is marked Critical. Everything else
            // is marked Unknown.
            await context.Channel.WriteAndFlushSafeAsync(new Error(cause.Message, cause is SecurityException ? ErrorType.Critical : ErrorType.Unknown));
        }

        private async Task UpdateDestinationsAsync()
        {
            List<ClientDescriptor> descriptors;

            using (await _channelsLock.LockAsync())
            {
                // A snapshot is taken under the lock, so the helper is awaited without holding it.
                descriptors = _channels.Values.Where(d => d.IsAuthorized && d.ClientDescriptor != null).Select(d => d.ClientDescriptor).ToList();
            }

            await _controller.UpdateDestinationsAsync(descriptors);
        }
    }
}
