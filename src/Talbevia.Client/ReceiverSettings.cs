/*
 * Receiver audio, SRT delay and video decoding options, marked serializable; Clone copies all five
 * properties one by one.
 */
using System;

namespace Talbevia
{
    [Serializable]
    public class ReceiverSettings : ICloneable
    {
        public ReceiverSettings()
        {
            // Two decoders by default; ClientSettings.ValidateSettings rejects zero, so an
            // untouched instance passes that check.
            VideoDecodersCount = 2;
        }

        public bool AudioMuted { get; set; }
        public float AudioVolume { get; set; }
        public uint SRTDelay { get; set; }
        public ulong VideoDecoderDevice { get; set; }
        public uint VideoDecodersCount { get; set; }

        public object Clone()
        {
            return new ReceiverSettings
            {
                VideoDecodersCount = VideoDecodersCount,
                VideoDecoderDevice = VideoDecoderDevice,
                SRTDelay = SRTDelay,
                AudioMuted = AudioMuted,
                AudioVolume = AudioVolume,
            };
        }
    }
}
