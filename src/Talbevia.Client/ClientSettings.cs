/*
 * Defines the settings a client is built from: transport protocol and UDP ports, a password,
 * receiver and media options, the remote endpoint, optional WebRTC signaling settings and a window
 * provider. Each settings class implements ICloneable, and ClientSettings.Clone clones each nested
 * section through the Clone<T> extension, keeping null sections null. ValidateSettings then checks
 * a whole ClientSettings, throwing on the first missing section it finds and on a zero decoder
 * count.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using Talbevia.Common.Extensions;
using Talbevia.Common.Security;
using Talbevia.Contracts;
using Talbevia.Networking;
using Talbevia.Networking.Extensions;

namespace Talbevia
{
    public class NetworkSettings : ICloneable
    {
        public enum Protocol
        {
            Auto = 0,
            UDP = 1,
            SRT = 2,
            RTC = 3,
            /// <summary>
            /// SRTLL and RTCMP carry display names; having no explicit value, they take 4 and 5
            /// after RTC = 3, and TCP takes 6.
            /// </summary>
            [Display(Name = @"SRT (low latency)")] SRTLL,
            [Display(Name = @"RTC (media pipeline)")] RTCMP,
            TCP,
        }

        public Protocol TransportProtocol { get; set; }
        public int UDPAudioSourcePort { get; set; }
        public int UDPAudioTargetPort { get; set; }
        public int UDPVideoSourcePort { get; set; }
        public int UDPVideoTargetPort { get; set; }

        public object Clone()
        {
            return new NetworkSettings
            {
                TransportProtocol = TransportProtocol,
                UDPAudioSourcePort = UDPAudioSourcePort,
                UDPAudioTargetPort = UDPAudioTargetPort,
                UDPVideoSourcePort = UDPVideoSourcePort,
                UDPVideoTargetPort = UDPVideoTargetPort,
            };
        }
    }

    public class ClientSecuritySettings : ICloneable
    {
        public ClientSecuritySettings()
        {
        }

        public ClientSecuritySettings(Password password)
        {
            Password = password;
        }

        public Password Password { get; set; }

        public object Clone()
        {
            // Password is assigned as is, not cloned.
            return new ClientSecuritySettings
            {
                Password = Password
            };
        }
    }

    public class ClientSettings : ICloneable
    {
        /// <summary>
        /// Every section is created here except RemoteEndPoint, WebRtcSignalingSettings and
        /// WindowProvider, which start as null, and ControlEnabled starts as true.
        /// </summary>
        public ClientSettings()
        {
            ReceiverSettings = new ReceiverSettings();
            SecuritySettings = new ClientSecuritySettings();
            MediaSettings = new MediaSettings();
            NetworkSettings = new NetworkSettings();
            ControlEnabled = true;
        }

        public bool ControlEnabled { get; set; }
        public MediaSettings MediaSettings { get; set; }
        public NetworkSettings NetworkSettings { get; set; }
        public ReceiverSettings ReceiverSettings { get; set; }
        public EndPoint RemoteEndPoint { get; set; }
        public ClientSecuritySettings SecuritySettings { get; set; }
        public WebRtcSignalingSettings WebRtcSignalingSettings { get; set; }
        public IWindowProvider WindowProvider { get; set; }

        public object Clone()
        {
            // The defaults made by the constructor are overwritten below, so a section that is
            // null in the source stays null in the clone rather than becoming a fresh default.
            var ret = new ClientSettings();

            ret.ReceiverSettings = ReceiverSettings?.Clone<ReceiverSettings>();
            ret.SecuritySettings = SecuritySettings?.Clone<ClientSecuritySettings>();
            ret.WebRtcSignalingSettings = WebRtcSignalingSettings?.Clone<WebRtcSignalingSettings>();
            ret.NetworkSettings = NetworkSettings?.Clone<NetworkSettings>();
            ret.MediaSettings = MediaSettings?.Clone<MediaSettings>();
            ret.RemoteEndPoint = RemoteEndPoint?.Clone();
            // The window provider reference is shared between the original and the clone.
            ret.WindowProvider = WindowProvider;
            ret.ControlEnabled = ControlEnabled;

            return ret;
        }

        internal static void ValidateSettings(ClientSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            // nameof yields only the last member name, so these exceptions report "RemoteEndPoint"
            // and so on, not "settings.RemoteEndPoint".
            if (settings.RemoteEndPoint == null)
                throw new ArgumentNullException(nameof(settings.RemoteEndPoint));

            if (settings.ReceiverSettings == null)
                throw new ArgumentNullException(nameof(settings.ReceiverSettings));

            if (settings.SecuritySettings == null)
                throw new ArgumentNullException(nameof(settings.SecuritySettings));

            if (settings.MediaSettings == null)
                throw new ArgumentNullException(nameof(settings.MediaSettings));

            if (settings.NetworkSettings == null)
                throw new ArgumentNullException(nameof(settings.NetworkSettings));

            // Signaling settings are validated only for a WebRtcEndPoint; with any other endpoint
            // a null WebRtcSignalingSettings passes.
            if (settings.RemoteEndPoint is WebRtcEndPoint)
                WebRtcSignalingSettings.ValidateSettings(settings.WebRtcSignalingSettings);

            // VideoDecodersCount is unsigned, so zero is the only value rejected here; the
            // ReceiverSettings default of 2 passes.
            if (settings.ReceiverSettings.VideoDecodersCount == 0)
            {
                throw new NotSupportedException("At least one single decoder must be specified");
            }
        }
    }
}
