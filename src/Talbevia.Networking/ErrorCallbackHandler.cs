/*
 * Sends each exception that reaches it to an IErrorCallback and does not forward it; only a
 * failure of the callback itself is raised as a new exception event for later handlers.
 */
using System;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    public class ErrorCallbackHandler : ChannelHandlerAdapter
    {
        private readonly IErrorCallback _callback;

        public ErrorCallbackHandler(IErrorCallback callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));

            _callback = callback;
        }

        public override async void ExceptionCaught(IChannelHandlerContext context, Exception exception)
        {
            try
            {
                await _callback.OnExceptionCaughtAsync(context, exception)
                               .ConfigureAwait(false);
            }
            catch (Exception exc)
            {
                context.FireExceptionCaught(exc);
            }
        }
    }
}
