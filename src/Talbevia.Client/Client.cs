using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Talbevia.Common;
using Talbevia.Common.Extensions;
using Talbevia.Common.Logging;
using Talbevia.Communication;
using Talbevia.Communication.Contracts;
using Talbevia.Contracts;
using Talbevia.Contracts.DashboardStats;
using Talbevia.Contracts.Extensions;
using Talbevia.Core.Interop;
using Talbevia.Networking;
using Talbevia.Networking.WebRtc;
using DotNetty.Transport.Channels;

namespace Talbevia
{
    /// <summary>
    /// Views a host: connects to the remote end point (over TCP, or over WebRTC through the
    /// signaling server), authorizes with the password, asks the host for one media stream and has
    /// the receive engine take it into the provided window.
    /// </summary>
    public class Client : CommunicationNodeBase, IConnectionCallback, IErrorCallback
    {
        private static readonly TimeSpan DashboardPeriod = TimeSpan.FromSeconds(1);
        private static readonly XmlSerializer DashboardSerializer = new XmlSerializer(typeof(DashboardStats));

        private readonly ClientSettings _settings;
        private Timer _dashboardTimer;
        private IReceiveEngine _engine;
        private Exception _error;
        private HostDescriptor _hostDescriptor;
        private volatile bool _stopping;

        public Client(ClientSettings settings)
        {
            ClientSettings.ValidateSettings(settings);

            _settings = settings.Clone<ClientSettings>();
        }

        /// <summary>
        /// Raised when the host has let the viewer in, with the descriptor the host sent.
        /// </summary>
        public event EventHandler<ClientConnectedEventArgs> ClientConnected;

        public event EventHandler<DisplaysChangedEventArgs> DisplaysChanged;

        /// <summary>
        /// Raised every DashboardPeriod while connected, with the receive engine's statistics.
        /// </summary>
        public event EventHandler<DashboardUpdatedEventArgs> DashboardUpdated;

        /// <summary>
        /// Raised once when the connection ends other than by StopAsync: with the host's critical
        /// error (a wrong password, no licence) or the viewer's own, else with the closed connection.
        /// The client is to be stopped then.
        /// </summary>
        public event EventHandler<ErrorEventArgs> Failed;

        protected override INetworkNode CreateNetworkNode()
        {
            var handlers = new List<Func<IChannelHandler>>
            {
                () => new ConnectionCallbackHandler(this),
                () => new DataCallbackDelegateHandler<HostDescriptor>(OnHostDescriptorAsync),
                () => new DataCallbackDelegateHandler<AuthorizationResult>(OnAuthorizedAsync),
                () => new DataCallbackDelegateHandler<DisplaysInfo>(OnDisplaysInfoAsync),
                () => new DataCallbackDelegateHandler<Error>(OnErrorAsync),
                () => new ErrorCallbackHandler(this)
            };

            // One password: all the viewer sends is encrypted with it, and the host finds which
            // of its passwords opens it.
            var passwordManager = new PasswordManager(_settings.SecuritySettings.Password);
            var logger = TalbeviaLogManager.WrapLogger(Logger, nameof(NetworkNode));

            if (_settings.RemoteEndPoint is WebRtcEndPoint)
            {
                return new WebRtcClient(new WebRtcSettings { RemoteEndPoint = _settings.RemoteEndPoint, SignalingSettings = _settings.WebRtcSignalingSettings, PasswordManager = passwordManager }, handlers, logger);
            }

            return new TcpClient(new TcpSettings { RemoteEndPoint = _settings.RemoteEndPoint, PasswordManager = passwordManager }, handlers, logger);
        }

        protected override Task OnStartingAsync()
        {
            _stopping = false;
            _error = null;

            return Task.CompletedTask;
        }

        protected override Task OnStoppingAsync()
        {
            _stopping = true;

            return Task.CompletedTask;
        }

        public Task OnChannelConnectedAsync(IChannelHandlerContext context)
        {
            return Task.CompletedTask;
        }

        public Task OnChannelDisconnectedAsync(IChannelHandlerContext context)
        {
            _dashboardTimer?.Dispose();
            ((IEngine)_engine)?.Stop();
            _engine = null;

            if (!_stopping)
            {
                Failed?.Invoke(this, new ErrorEventArgs(_error ?? new Exception("The connection is closed")));
            }

            return Task.CompletedTask;
        }

        public Task OnExceptionCaughtAsync(IChannelHandlerContext context, Exception exception)
        {
            return FailAsync(context, exception.GetBaseException());
        }

        /// <summary>
        /// The host speaks first, in clear; the password goes back encrypted with itself.
        /// </summary>
        private Task OnHostDescriptorAsync(IChannelHandlerContext context, HostDescriptor descriptor)
        {
            _hostDescriptor = descriptor;

            return context.WriteAndFlushAsync(new AuthorizationData(_settings.SecuritySettings.Password));
        }

        /// <summary>
        /// The engine is ready to receive before the host is asked to send.
        /// </summary>
        private async Task OnAuthorizedAsync(IChannelHandlerContext context, AuthorizationResult result)
        {
            var stream = CreateStream(context.Channel);

            var engine = Interop.Core.CreateReceiveEngine();
            ((IEngine)engine).Settings = _settings.ReceiverSettings;
            engine.DisplayWindow = _settings.WindowProvider?.Window;
            engine.AddVideoEntry(stream.MediaConnectionSettings.VideoEntry.ToNative());
            engine.AddAudioEntry(stream.MediaConnectionSettings.AudioEntry.ToNative());
            ((IEngine)engine).Start();
            _engine = engine;
            _dashboardTimer = new Timer(OnDashboardTimer, engine, DashboardPeriod, DashboardPeriod);

            await context.WriteAndFlushAsync(new ClientDescriptor(stream));

            ClientConnected?.Invoke(this, new ClientConnectedEventArgs(_hostDescriptor, GetSupportedPipelines(context.Channel)));
        }

        /// <summary>
        /// WebRTC media goes only over a WebRTC (public) connection, and native media not where
        /// that connection is relayed.
        /// </summary>
        private static IEnumerable<PipelineType> GetSupportedPipelines(IChannel channel)
        {
            if (!(channel is WebRtcChannel webRtcChannel))
            {
                return new[] { PipelineType.Native };
            }

            return webRtcChannel.IsRelayUsed ? new[] { PipelineType.WebRTC } : new[] { PipelineType.Native, PipelineType.WebRTC };
        }

        private Task OnDisplaysInfoAsync(IChannelHandlerContext context, DisplaysInfo info)
        {
            DisplaysChanged?.Invoke(this, new DisplaysChangedEventArgs(info.Displays));

            return Task.CompletedTask;
        }

        /// <summary>
        /// Only a critical error ends the connection; the others are logged.
        /// </summary>
        private Task OnErrorAsync(IChannelHandlerContext context, Error error)
        {
            if (error.Type != ErrorType.Critical)
            {
                Logger.Warn($"Host: {error.Exception.Message}");

                return Task.CompletedTask;
            }

            return FailAsync(context, error.Exception);
        }

        /// <summary>
        /// Failed tells the first error, once the channel has closed.
        /// </summary>
        private Task FailAsync(IChannelHandlerContext context, Exception exception)
        {
            Logger.Error(exception.Message);

            _error = _error ?? exception;

            return context.CloseAsync();
        }

        /// <summary>
        /// Media flows from the host (source) to this end (target): on the WebRTC pipeline from the
        /// host's id to a new one of this end's, else from the host's address to this end's, on the
        /// ports of the network settings (0: any).
        /// </summary>
        private MediaStream CreateStream(IChannel channel)
        {
            if (_settings.MediaSettings.PipelineType == PipelineType.WebRTC)
            {
                var useMediaPipeline = _settings.NetworkSettings.TransportProtocol == NetworkSettings.Protocol.RTCMP;
                var host = (WebRtcEndPoint)_settings.RemoteEndPoint;
                var videoEntry = new WebRtcMediaNetworkEntry(host, WebRtcEndPoint.CreateUnique(), useMediaPipeline);
                var audioEntry = new WebRtcMediaNetworkEntry(host, WebRtcEndPoint.CreateUnique(), useMediaPipeline);

                return new MediaStream(_settings.MediaSettings, new MediaConnectionSettings(videoEntry, audioEntry), _settings.WebRtcSignalingSettings);
            }

            IPGlobal.TryGetInterNetworkAddress(channel.RemoteAddress, out var hostAddress);
            IPGlobal.TryGetInterNetworkAddress(channel.LocalAddress, out var localAddress);

            var network = _settings.NetworkSettings;
            var protocol = GetMediaProtocol();
            var video = new IPMediaNetworkEntry(protocol, new IPEndPoint(hostAddress, network.UDPVideoSourcePort), new IPEndPoint(localAddress, network.UDPVideoTargetPort));
            var audio = new IPMediaNetworkEntry(protocol, new IPEndPoint(hostAddress, network.UDPAudioSourcePort), new IPEndPoint(localAddress, network.UDPAudioTargetPort));

            return new MediaStream(_settings.MediaSettings, new MediaConnectionSettings(video, audio), _settings.WebRtcSignalingSettings);
        }

        /// <summary>
        /// Auto takes SRT low latency where the host offers it, else SRT.
        /// </summary>
        private IPMediaProtocol GetMediaProtocol()
        {
            var protocol = _settings.NetworkSettings.TransportProtocol;

            return protocol switch
            {
                NetworkSettings.Protocol.Auto => _hostDescriptor.Capabilities.HasFlag(HostCapabilities.SRTLowLatency) ? IPMediaProtocol.SRTLL : IPMediaProtocol.SRT,
                NetworkSettings.Protocol.UDP => IPMediaProtocol.UDP,
                NetworkSettings.Protocol.SRT => IPMediaProtocol.SRT,
                NetworkSettings.Protocol.SRTLL => IPMediaProtocol.SRTLL,
                NetworkSettings.Protocol.TCP => IPMediaProtocol.TCP,
                _ => throw new NotSupportedException($"{protocol} is not a protocol of the native pipeline")
            };
        }

        private void OnDashboardTimer(object engine)
        {
            try
            {
                DashboardStats stats;

                using (var reader = new StringReader(((IEngine)engine).GetDashboardXML()))
                {
                    stats = (DashboardStats)DashboardSerializer.Deserialize(reader);
                }

                stats.MachineName = _settings.RemoteEndPoint is WebRtcEndPoint webRtcEndPoint ? webRtcEndPoint.Id : ((IPEndPoint)_settings.RemoteEndPoint).Address.ToString();
                stats.Type = DashboardStatsType.Client;

                DashboardUpdated?.Invoke(this, new DashboardUpdatedEventArgs(stats));
            }
            catch (Exception exception)
            {
                // A timer callback must not throw: that would end the process.
                Logger.Warn($"Dashboard: {exception.Message}");
            }
        }
    }
}
