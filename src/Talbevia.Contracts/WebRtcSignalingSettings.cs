using System;
using System.Collections.Generic;
using System.Linq;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Signaling server and ICE server list used to set up a WebRTC session.
    /// </summary>
    [Serializable]
    public class WebRtcSignalingSettings : ICloneable
    {
        public WebRtcSignalingSettings()
        {
        }

        /// <summary>
        /// Copy constructor; nested settings are cloned, so the copy has no shared references.
        /// </summary>
        protected WebRtcSignalingSettings(WebRtcSignalingSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            SignalingServer = settings.SignalingServer?.Clone() as SignalingServerSettings;
            // OfType drops any clone that is not IceServerSettings; a null list stays null.
            IceServers = settings.IceServers?.Select(s => s.Clone()).OfType<IceServerSettings>().ToList();
        }

        public List<IceServerSettings> IceServers { get; set; }

        public SignalingServerSettings SignalingServer { get; set; }

        public object Clone()
        {
            return new WebRtcSignalingSettings(this);
        }

        /// <summary>
        /// Throws ArgumentException, not ArgumentNullException, when the settings or server are
        /// missing.
        /// </summary>
        public static void ValidateSettings(WebRtcSignalingSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentException("WebRTC signaling settings are not set");
            }

            // Only the signaling server is checked; the ICE servers are not validated.
            SignalingServerSettings.ValidateSettings(settings.SignalingServer);
        }

        [Serializable]
        public class IceServerSettings : ICloneable
        {
            public IceServerSettings()
            {
            }

            /// <summary>
            /// Copies the URL list into a new list, so the two instances do not share it.
            /// </summary>
            protected IceServerSettings(IceServerSettings serverSettings)
            {
                if (serverSettings == null)
                {
                    throw new ArgumentNullException(nameof(serverSettings));
                }

                Urls = serverSettings.Urls?.ToList();
                Username = serverSettings.Username;
                Password = serverSettings.Password;
            }

            public string Password { get; set; }

            public List<string> Urls { get; set; }

            public string Username { get; set; }

            public object Clone()
            {
                return new IceServerSettings(this);
            }
        }

        [Serializable]
        public class SignalingServerSettings : ICloneable
        {
            public SignalingServerSettings()
            {
            }

            protected SignalingServerSettings(SignalingServerSettings signalingServer)
            {
                if (signalingServer == null)
                {
                    throw new ArgumentNullException(nameof(signalingServer));
                }

                Url = signalingServer.Url;
                Username = signalingServer.Username;
                Password = signalingServer.Password;
            }

            public string Password { get; set; }

            public string Url { get; set; }

            public string Username { get; set; }

            public object Clone()
            {
                return new SignalingServerSettings(this);
            }

            /// <summary>
            /// Requires an absolute URL; a null, empty or relative URL throws.
            /// </summary>
            public static void ValidateSettings(SignalingServerSettings settings)
            {
                if (settings == null)
                {
                    throw new ArgumentException("WebRTC signaling server settings are not set");
                }

                if (!Uri.TryCreate(settings.Url, UriKind.Absolute, out var _))
                {
                    throw new ArgumentException("WebRTC signaling server URL is not set or invalid");
                }
            }
        }
    }
}
