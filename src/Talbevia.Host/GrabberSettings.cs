using System;

namespace Talbevia
{
    /// <summary>
    /// What the grabbing side (the Remote helper's engine) needs from the host's settings; sent to
    /// the helper when the host starts.
    /// </summary>
    [Serializable]
    public class GrabberSettings : ICloneable
    {
        /// <summary>
        /// The accelerator device that encodes the grabbed video.
        /// </summary>
        public ulong VideoEncoderDevice { get; set; }

        public object Clone()
        {
            return new GrabberSettings { VideoEncoderDevice = VideoEncoderDevice };
        }
    }
}
