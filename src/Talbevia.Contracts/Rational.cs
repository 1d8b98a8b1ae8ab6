using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// A fraction Num/Denom; the denominator is unsigned, so only the numerator carries the sign.
    /// </summary>
    [Serializable]
    public struct Rational
    {
        public static Rational Create(int num, uint denom)
        {
            return new Rational {Num = num, Denom = denom};
        }

        public int Num { get; set; }

        public uint Denom { get; set; }
    }
}
