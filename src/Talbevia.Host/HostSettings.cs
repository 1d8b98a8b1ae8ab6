/*
 * Groups the grabber, security, TCP and WebRTC settings for the host. Clone copies them, and a
 * static check must pass before they are used.
 */
using System;
using System.Net;
using Talbevia.Common.Extensions;
using Talbevia.Contracts;
using Talbevia.Networking.Extensions;

namespace Talbevia
{
    public class HostSettings : ICloneable
    {
        public HostSettings()
        {
            // Grabber and security settings start non-null because validation requires both.
            // Endpoints and signaling settings start null.
            GrabberSettings = new GrabberSettings();
            SecuritySettings = new HostSecuritySettings();
        }
        public GrabberSettings GrabberSettings { get; set; }

        public HostSecuritySettings SecuritySettings { get; set; }

        public IPEndPoint TcpEndPoint { get; set; }

        public WebRtcEndPoint WebRtcEndPoint { get; set; }

        public WebRtcSignalingSettings WebRtcSignalingSettings { get; set; }

        public object Clone()
        {
            return new HostSettings
            {
                GrabberSettings = GrabberSettings.Clone<GrabberSettings>(),
                SecuritySettings = SecuritySettings.Clone<HostSecuritySettings>(),
                WebRtcSignalingSettings = WebRtcSignalingSettings.Clone<WebRtcSignalingSettings>(),
                WebRtcEndPoint = WebRtcEndPoint.Clone<WebRtcEndPoint>(),
                TcpEndPoint = TcpEndPoint.Clone()
            };
        }


        /// <summary>
        /// Throws unless grabber and security settings exist and at least one of the TCP or WebRTC
        /// endpoints is set. Signaling settings are checked only when a WebRTC endpoint is given,
        /// so a TCP-only configuration with no signaling settings passes.
        /// </summary>
        internal static void ValidateSettings(HostSettings settings)
        {
            if (settings == null)
                throw new ArgumentNullException(nameof(settings));

            if (settings.GrabberSettings == null)
                throw new ArgumentException(nameof(settings.GrabberSettings));

            if (settings.SecuritySettings == null)
                throw new ArgumentException(nameof(settings.SecuritySettings));

            if (settings.TcpEndPoint == null && settings.WebRtcEndPoint == null)
                throw new ArgumentException("At least one host endpoint must be specified");

            if (settings.WebRtcEndPoint != null)
                WebRtcSignalingSettings.ValidateSettings(settings.WebRtcSignalingSettings);
        }
    }
}
