using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Bit rate limits; the default constructor leaves both at zero.
    /// </summary>
    [Serializable]
    public class BitRateAllocation : ICloneable
    {
        /// <summary>
        /// Only the upper limit is set; MinBitRate stays zero.
        /// </summary>
        public BitRateAllocation(int maxBitRate)
        {
            MaxBitRate = maxBitRate;
        }

        public BitRateAllocation(int minBitRate, int maxBitRate)
        {
            MinBitRate = minBitRate;
            MaxBitRate = maxBitRate;
        }

        public BitRateAllocation()
        {
        }

        public int MaxBitRate { get; set; }

        public int MinBitRate { get; set; }

        /// <summary>
        /// Copies both limits into a new, independent instance.
        /// </summary>
        public object Clone()
        {
            return new BitRateAllocation {MinBitRate = MinBitRate, MaxBitRate = MaxBitRate};
        }
    }
}
