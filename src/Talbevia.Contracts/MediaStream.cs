using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Ties media, connection and signaling settings into one stream.
    /// </summary>
    [Serializable]
    public class MediaStream
    {
        /// <summary>
        /// Media and connection settings are required; signaling settings may be null, for
        /// non-WebRTC streams.
        /// </summary>
        public MediaStream(MediaSettings mediaSettings, MediaConnectionSettings mediaConnectionSettings,
            WebRtcSignalingSettings webRtcSignalingSettings)
        {
            if (mediaSettings == null)
            {
                throw new ArgumentNullException(nameof(mediaSettings));
            }

            if (mediaConnectionSettings == null)
            {
                throw new ArgumentNullException(nameof(mediaConnectionSettings));
            }

            MediaSettings = mediaSettings;
            MediaConnectionSettings = mediaConnectionSettings;
            WebRtcSignalingSettings = webRtcSignalingSettings;
        }

        public MediaConnectionSettings MediaConnectionSettings { get; }

        public MediaSettings MediaSettings { get; }

        /// <summary>
        /// Settable so signaling details can be supplied after construction.
        /// </summary>
        public WebRtcSignalingSettings WebRtcSignalingSettings { get; set; }
    }
}
