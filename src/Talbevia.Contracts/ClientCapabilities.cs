/*
 * Combinable bit flags of client features; None is 0, MediaReset 1.
 */
using System;

namespace Talbevia.Contracts
{
    [Serializable]
    [Flags]
    public enum ClientCapabilities
    {
        None = 0,
        MediaReset = 1
    }
}
