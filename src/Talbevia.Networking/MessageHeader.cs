using System.Runtime.InteropServices;

namespace Talbevia.Networking
{
    /// <summary>
    /// Precedes every message body on the wire; marshalled as it is, so the field order and sizes
    /// fix the frame format.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MessageHeader
    {
        /// <summary>
        /// Bytes of body that follow the header.
        /// </summary>
        public int Size;

        public Encryptors Encryption;
    }
}
