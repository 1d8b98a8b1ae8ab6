/*
 * Hands each inbound message of type T to the callback and stops it there; any other message, null
 * included, goes on to the next handler unchanged.
 */
using System;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    public class DataCallbackHandler<T> : ChannelHandlerAdapter where T : class
    {
        private readonly IDataCallback<T> _callback;

        public DataCallbackHandler(IDataCallback<T> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));

            _callback = callback;
        }

        public override async void ChannelRead(IChannelHandlerContext context, object message)
        {
            try
            {
                if (message is T data)
                {
                    await _callback.OnChannelDataReceiveAsync(context, data)
                                   .ConfigureAwait(false);
                    return;
                }
                context.FireChannelRead(message);
            }
            catch (Exception exception)
            {
                // Callback failures become an exception event, because an exception escaping this
                // async void method would have no caller to catch it.
                context.FireExceptionCaught(exception);
            }
        }
    }
}
