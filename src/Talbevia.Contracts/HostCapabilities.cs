/*
 * Combinable bit flags of host features; SRTLowLatency | TCP equals 3.
 */
using System;

namespace Talbevia.Contracts
{
    [Serializable]
    [Flags]
    public enum HostCapabilities
    {
        None        = 0,
        SRTLowLatency = 1,
        TCP = 2
    }
}
