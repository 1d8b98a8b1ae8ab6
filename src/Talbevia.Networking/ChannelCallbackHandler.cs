/*
 * Publishes a channel through a TaskCompletionSource once its bind or connect finishes. Success
 * hands over the channel; an exception caught in the pipeline or a failed bind or connect faults
 * the source; a disconnect cancels it. Every outcome goes through a Try method, so the first one
 * wins and later ones are ignored.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    internal class ChannelCallbackHandler : ChannelHandlerAdapter
    {
        private readonly TaskCompletionSource<IChannel> _channelSource;

        public ChannelCallbackHandler(TaskCompletionSource<IChannel> channelSource)
        {
            if (channelSource == null) throw new ArgumentNullException(nameof(channelSource));

            _channelSource = channelSource;
        }

        public override void ExceptionCaught(IChannelHandlerContext context, Exception exception)
        {
            // The exception is recorded in the source and not passed on to later handlers.
            _channelSource.TrySetException(exception);
        }

        public override Task BindAsync(IChannelHandlerContext context, EndPoint localAddress)
        {
            return ReportAsync(base.BindAsync(context, localAddress), context.Channel);
        }

        public override Task ConnectAsync(IChannelHandlerContext context, EndPoint remoteAddress, EndPoint localAddress)
        {
            return ReportAsync(base.ConnectAsync(context, remoteAddress, localAddress), context.Channel);
        }

        /// <summary>
        /// The channel is handed on once the bind or connect has succeeded; a failure is handed on
        /// in its place.
        /// </summary>
        private async Task ReportAsync(Task operation, IChannel channel)
        {
            try
            {
                await operation;
            }
            catch (Exception exception)
            {
                _channelSource.TrySetException(exception);
                // Rethrowing keeps the bind or connect task faulted for whoever started it, on top
                // of reporting the failure through the source.
                throw;
            }

            _channelSource.TrySetResult(channel);
        }

        public override Task DisconnectAsync(IChannelHandlerContext context)
        {
            _channelSource.TrySetCanceled();
            return base.DisconnectAsync(context);
        }
    }
}
