/*
 * Gives the callback the cumulated inbound bytes and blocks the decode until its task finishes.
 * WaitAndUnwrapException rethrows the task's own exception rather than an AggregateException.
 * Nothing is added to the output, so this handler emits no messages of its own.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DotNetty.Buffers;
using DotNetty.Codecs;
using DotNetty.Transport.Channels;
using Nito.AsyncEx.Synchronous;

namespace Talbevia.Networking
{
    public class DirectBytesCallbacksHandler : ByteToMessageDecoder
    {
        private readonly Func<IChannelHandlerContext, IByteBuffer, Task> _callback;

        public DirectBytesCallbacksHandler(Func<IChannelHandlerContext, IByteBuffer, Task> callback)
        {
            if(callback == null) throw new ArgumentNullException(nameof(callback));

            _callback = callback;
        }
        protected override void Decode(IChannelHandlerContext context, IByteBuffer input, List<object> output)
        {
            _callback(context, input).WaitAndUnwrapException();
        }
    }
}
