using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Encoding and capture settings for one stream; the defaults are set here.
    /// </summary>
    [Serializable]
    public class MediaSettings : ICloneable
    {
        public MediaSettings()
        {
            AudioBitRate = 1000000; //1Mbit/sec is probably sufficient for compressed audio (if used)

            AudioEncoderType = AudioEncoderType.None; //no audio sent immediately
            VideoChromaFormat = ChromaFormat.Chroma444;

            // A minimum of zero leaves the lower limit open; the upper limit is 500,000,000.
            VideoBitRate = new BitRateAllocation(0, 500000000); //~500mbps video max/min for good 1080p video

            // Zero sets no minimum send bit rate.
            VideoMinSendBitRateFactor = 0.00f;
            VideoEncodersCount = 2; //parallelized encoding frames by default

            VideoEncoderType = VideoEncoderType.Daniel2;
            ScreenGrabberType = ScreenGrabberType.Auto;
            SoundGrabberType = SoundGrabberType.Auto;
            PipelineType = PipelineType.Native;
        }

        public int AudioBitRate { get; set; }

        public AudioEncoderType AudioEncoderType { get; set; }

        public PipelineType PipelineType { get; set; }

        public ScreenGrabberType ScreenGrabberType { get; set; }

        public SoundGrabberType SoundGrabberType { get; set; }

        public BitRateAllocation VideoBitRate { get; set; }

        public float VideoMinSendBitRateFactor { get; set; }

        public ChromaFormat VideoChromaFormat { get; set; }

        public ulong VideoDisplayDevice { get; set; }

        public uint VideoEncodersCount { get; set; }

        public VideoEncoderType VideoEncoderType { get; set; }

        /// <summary>
        /// Copies every property; VideoBitRate is cloned, so changing the copy's limits leaves this
        /// instance unchanged.
        /// </summary>
        public object Clone()
        {
            return new MediaSettings
            {
                ScreenGrabberType = ScreenGrabberType,
                SoundGrabberType = SoundGrabberType,
                VideoChromaFormat = VideoChromaFormat,
                VideoBitRate = VideoBitRate?.Clone() as BitRateAllocation,
                VideoMinSendBitRateFactor = VideoMinSendBitRateFactor,
                VideoEncodersCount = VideoEncodersCount,
                VideoEncoderType = VideoEncoderType,
                VideoDisplayDevice = VideoDisplayDevice,
                AudioEncoderType = AudioEncoderType,
                AudioBitRate = AudioBitRate,
                PipelineType = PipelineType
            };
        }
    }
}
