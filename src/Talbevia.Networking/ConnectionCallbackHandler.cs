/*
 * Awaits the callback when a channel becomes active or inactive, and turns a callback failure into
 * an exception event in the pipeline. Only then does it pass the original event on, so later
 * handlers see it whether or not the callback succeeded.
 */
using System;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    public class ConnectionCallbackHandler : ChannelHandlerAdapter
    {
        private readonly IConnectionCallback _callback;

        public ConnectionCallbackHandler(IConnectionCallback callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));

            _callback = callback;
        }

        /// <summary>
        /// DotNetty gets control back at the first await of this async void method, so the event is
        /// forwarded later, once the callback task finishes.
        /// </summary>
        public override async void ChannelActive(IChannelHandlerContext context)
        {
            try
            {
                await _callback.OnChannelConnectedAsync(context)
                               .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                context.FireExceptionCaught(exception);
            }
            finally
            {
                base.ChannelActive(context);
            }
        }

        public override async void ChannelInactive(IChannelHandlerContext context)
        {
            try
            {
                await _callback.OnChannelDisconnectedAsync(context)
                               .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                context.FireExceptionCaught(exception);
            }
            finally
            {
                base.ChannelInactive(context);
            }
        }
    }
}
