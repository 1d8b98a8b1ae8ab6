/*
 * Mirrors a native license record (version pair and identifier), laid out sequentially with 4-byte
 * packing for marshaling.
 */
using System;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    [StructLayout(LayoutKind.Sequential, Pack = 4), Guid("AE9B3C77-7D35-4ABD-8DAB-68179D86378D")]
    public struct LICENSE_INFO
    {
        public int MajorVersion;
        public int MinorVersion;
        public Guid LicenseID;
    }
}
