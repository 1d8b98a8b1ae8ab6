using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// One display as reported for selection; ID is its identifier.
    /// </summary>
    [Serializable]
    public class Display
    {
        public ulong ID { get; set; }

        public bool IsActive { get; set; }

        public bool IsPrimary { get; set; }

        public string Name { get; set; }

        public uint OrdinalNumber { get; set; }
    }
}
