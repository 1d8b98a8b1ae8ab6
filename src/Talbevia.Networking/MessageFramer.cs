using System.Runtime.InteropServices;
using DotNetty.Buffers;
using DotNetty.Codecs;

namespace Talbevia.Networking
{
    /// <summary>
    /// Cuts the inbound byte stream into whole frames, each a MessageHeader and the body its Size
    /// announces.
    /// </summary>
    public class MessageFramer : LengthFieldBasedFrameDecoder
    {
        private static readonly int HeaderSize = Marshal.SizeOf<MessageHeader>();

        public MessageFramer()
            : base(ByteOrder.LittleEndian, int.MaxValue, 0, sizeof(int), HeaderSize - sizeof(int), 0, true)
        {
        }
    }
}
