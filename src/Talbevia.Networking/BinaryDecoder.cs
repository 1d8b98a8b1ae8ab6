using System.Collections.Generic;
using DotNetty.Codecs;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    public class BinaryDecoder : ByteToMessageDecoder
    {
        public BinaryDecoder()
        {
            // Composition cumulation joins arriving buffers into one composite buffer, so a value
            // split across reads can be decoded once its remaining bytes arrive.
            SetCumulator(ByteToMessageDecoder.CompositionCumulation);
        }

        protected override void Decode(IChannelHandlerContext context, DotNetty.Buffers.IByteBuffer input, List<object> output)
        {
            // Kept so a value cut short can be rewound and read again from its start.
            int index = input.ReaderIndex;
            try
            {
                output.Add(BinaryEncoding.Decode(input));
            }
            catch
            {
                // A value cut short waits for the rest of its bytes; one that fails with bytes
                // left over is malformed, and the pipeline is told.
                if(input.ReadableBytes == 0)
                {
                    input.SetReaderIndex(index);
                }
                else
                {
                    throw;
                }
            }
        }
    }
}
