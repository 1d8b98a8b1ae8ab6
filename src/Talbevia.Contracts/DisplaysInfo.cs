using System;
using System.Collections.Generic;

namespace Talbevia.Contracts
{
    /// <summary>
    /// List of displays; may be null when unset.
    /// </summary>
    [Serializable]
    public class DisplaysInfo
    {
        public List<Display> Displays { get; set; }
    }
}
