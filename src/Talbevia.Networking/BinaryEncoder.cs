/*
 * Serializes each outbound message object with BinaryEncoding directly into the buffer DotNetty
 * allocates for it.
 */
using DotNetty.Buffers;
using DotNetty.Codecs;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    public class BinaryEncoder : MessageToByteEncoder<object>
    {
        protected override void Encode(IChannelHandlerContext context, object message, IByteBuffer output)
        {
            BinaryEncoding.Encode(message, output);
        }
    }
}
