using System;

namespace Talbevia.Contracts {
    /// <summary>
    /// Describes the network connection entries of a single media connection.
    /// </summary>
    [Serializable]
    public class MediaConnectionSettings : ICloneable
    {
        public static bool operator ==(MediaConnectionSettings left, MediaConnectionSettings right) {
            // object.Equals covers null operands and then calls the overriding Equals.
            return object.Equals(left, right);
        }

        public static bool operator !=(MediaConnectionSettings left, MediaConnectionSettings right) {
            return !(object.Equals(left, right));
        }

        protected MediaConnectionSettings(MediaConnectionSettings settings) {
            if (settings == null) {
                throw new ArgumentNullException(nameof(settings));
            }
            // Entries are cloned so the copy holds its own entry objects. The end points inside
            // them are still shared references.
            VideoEntry = (MediaNetworkEntry)settings.VideoEntry?.Clone();
            AudioEntry = (MediaNetworkEntry)settings.AudioEntry?.Clone();
            Delay = settings.Delay;
            DelaySide = settings.DelaySide;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaConnectionSettings"/> class.
        /// </summary>
        /// <param name="videoEntry">The network entry for the video part.</param>
        /// <param name="audioEntry">The network entry for the audio part.</param>
        public MediaConnectionSettings(MediaNetworkEntry videoEntry, MediaNetworkEntry audioEntry) {
            if (videoEntry == null) {
                throw new ArgumentNullException(nameof(videoEntry));
            }
            if (audioEntry == null) {
                throw new ArgumentNullException(nameof(audioEntry));
            }
            VideoEntry = videoEntry;
            AudioEntry = audioEntry;
            // A new connection starts with no delay on either side.
            Delay = TimeSpan.Zero;
            DelaySide = MediaConnectionDelaySide.None;
        }

        /// <summary>
        /// Gets the network entry for the audio connection.
        /// </summary>
        public MediaNetworkEntry AudioEntry { get; }

        /// <summary>
        /// Gets or sets the delay between the audio and video connection.
        /// </summary>
        public TimeSpan Delay { get; set; }

        /// <summary>
        /// Gets or sets the side that is delayed.
        /// </summary>
        public MediaConnectionDelaySide DelaySide { get; set; }

        /// <summary>
        /// Gets the network entry for the video connection.
        /// </summary>
        public MediaNetworkEntry VideoEntry { get; }

        public override string ToString() {
            return string.Format("Video: {0}, Audio: {1}", VideoEntry, AudioEntry);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            // Exact type match, so a derived settings type never equals this one.
            if (obj.GetType() != this.GetType()) {
                return false;
            }

            return Equals((MediaConnectionSettings) obj);
        }

        public override int GetHashCode() {
            unchecked {
                var hash = (AudioEntry != null ? AudioEntry.GetHashCode() : 0);
                // Delay and DelaySide are settable but take part in hashing and equality. Changing
                // them while the instance is a key in a hash-based collection makes it unfindable.
                hash = (hash * 397) ^ Delay.GetHashCode();
                hash = (hash * 397) ^ (int) DelaySide;
                hash = (hash * 397) ^ (VideoEntry != null ? VideoEntry.GetHashCode() : 0);
                return hash;
            }
        }

        public object Clone() {
            return new MediaConnectionSettings(this);
        }

        protected bool Equals(MediaConnectionSettings other) {
            // Entries compare by value through their own Equals, not by reference.
            return object.Equals(AudioEntry, other.AudioEntry) && Delay.Equals(other.Delay) && DelaySide == other.DelaySide && object.Equals(VideoEntry, other.VideoEntry);
        }
    }
}
