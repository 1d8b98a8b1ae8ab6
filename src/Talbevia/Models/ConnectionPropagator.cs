namespace Talbevia.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using AutoMapper;
    using Constants;
    using Contracts;
    using Infrastructure.Settings;

    /// <summary>
    /// Views each propagated connection in a session window of its own, one per host; the
    /// connection joins the history.
    /// </summary>
    [Export]
    [Export(typeof(IConnectionPropagator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ConnectionPropagator : IConnectionPropagator
    {
        /// <summary>
        /// Host names are compared ignoring case, so "Host" and "host" share one session. Every
        /// access locks on this set.
        /// </summary>
        private readonly HashSet<string> _hostNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        [Import]
        private CommonSettingsProvider SettingsProvider { get; set; }

        [Import]
        private ConnectionsHistoryProvider HistoryProvider { get; set; }

        [Import]
        internal DashboardStatsProvider DashboardStatsProvider { get; private set; }

        /// <summary>
        /// Raised with a connection that is to restart the session of its host; that session
        /// handles it.
        /// </summary>
        public event EventHandler<ConnectionPropagatedEventArgs> ConnectionPropagated;

        /// <summary>
        /// True while a session window that was opened for this host name is still open.
        /// </summary>
        public bool IsPropagated(Connection connection)
        {
            lock (_hostNames)
            {
                return _hostNames.Contains(connection.HostName);
            }
        }

        public void Propagate(Connection connection, bool restart)
        {
            // The history is updated whether or not anything opens.
            HistoryProvider.AddOrUpdate(connection, true);

            // Without restart, a host that already has a session needs nothing more. Otherwise the
            // event lets that host's session take the connection; if no handler sets Handled, a
            // new window opens.
            var args = new ConnectionPropagatedEventArgs(connection) { Handled = !restart && IsPropagated(connection) };
            if (!args.Handled)
            {
                ConnectionPropagated?.Invoke(this, args);
            }

            if (!args.Handled)
            {
                OpenSession(connection);
            }
        }

        /// <summary>
        /// What the viewer asks of the host, from the connection and this machine's client side
        /// settings. A public host is named by its WebRTC id and the public postfix; any other by
        /// its address or DNS name, on the port of the general settings.
        /// </summary>
        internal ClientSettings CreateClientSettings(Connection connection, IWindowProvider windowProvider)
        {
            var generalSettings = SettingsProvider.Settings.Section<GeneralSettings>();
            var clientSettings = SettingsProvider.Settings.Section<ClientSideSettings>();
            var video = connection.VideoSettings;
            var webRtc = connection.PipelineType == PipelineType.WebRTC;
            // The connection's own name decides the endpoint below.
            var hostName = connection.HostName;

            // A name ending in the public postfix becomes a WebRtcEndPoint of the name without it.
            // Any other name that is an IP literal is used as it is; otherwise DNS is asked and
            // the first IPv4 address is used. First throws when there is none. The port always
            // comes from the general settings. A WebRTC pipeline gets a min-to-max bit rate range;
            // any other pipeline gets the single native bitrate.
            return new ClientSettings
            {
                RemoteEndPoint = hostName.EndsWith(HostNameConstants.PublicPostfix, StringComparison.OrdinalIgnoreCase)
                    ? new WebRtcEndPoint(hostName.Substring(0, hostName.Length - HostNameConstants.PublicPostfix.Length))
                    : (EndPoint)new IPEndPoint(IPAddress.TryParse(hostName, out var address) ? address : Dns.GetHostAddresses(hostName).First(a => a.AddressFamily == AddressFamily.InterNetwork), generalSettings.Port),
                SecuritySettings = new ClientSecuritySettings(connection.Password),
                WebRtcSignalingSettings = Mapper.Map<WebRtcSignalingSettings>(generalSettings),
                WindowProvider = windowProvider,
                NetworkSettings = new NetworkSettings { TransportProtocol = clientSettings.NetworkSettings.Protocol },
                ReceiverSettings = new ReceiverSettings
                {
                    VideoDecoderDevice = clientSettings.VideoDecoderDevice,
                    VideoDecodersCount = video.DecodersCount,
                    SRTDelay = clientSettings.NetworkSettings.SRTDelay,
                    AudioMuted = connection.SessionSettings.AudioMuted,
                    AudioVolume = connection.SessionSettings.AudioVolume
                },
                MediaSettings = new MediaSettings
                {
                    PipelineType = connection.PipelineType,
                    VideoDisplayDevice = video.DisplayDevice,
                    ScreenGrabberType = video.GrabberType,
                    VideoEncoderType = webRtc ? video.WebRtcEncoding.EncoderType : video.NativeEncoding.EncoderType,
                    VideoChromaFormat = video.NativeEncoding.ChromaFormat,
                    VideoBitRate = webRtc ? new BitRateAllocation(video.WebRtcEncoding.MinBitrate, video.WebRtcEncoding.MaxBitrate) : new BitRateAllocation(video.NativeEncoding.Bitrate),
                    AudioEncoderType = clientSettings.AudioSettings.EncoderType,
                    AudioBitRate = clientSettings.AudioSettings.Bitrate,
                    SoundGrabberType = clientSettings.AudioSettings.GrabberType
                }
            };
        }

        private void OpenSession(Connection connection)
        {
            lock (_hostNames)
            {
                // Recorded before the window shows, so IsPropagated is already true during Show.
                // It is cleared only when the window closes.
                _hostNames.Add(connection.HostName);
            }

            var window = new SessionWindow(this, connection);
            window.Closed += delegate
            {
                lock (_hostNames)
                {
                    _hostNames.Remove(connection.HostName);
                }
            };
            window.Show();
        }
    }
}
