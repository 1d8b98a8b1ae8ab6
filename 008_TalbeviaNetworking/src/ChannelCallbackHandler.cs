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
            _channelSource.TrySetException(exception);
        }

        public override Task BindAsync(IChannelHandlerContext context, EndPoint localAddress)
        {
            _channelSource.TrySetResult(context.Channel);
            return base.BindAsync(context, localAddress);
        }

        public override Task ConnectAsync(IChannelHandlerContext context, EndPoint remoteAddress, EndPoint localAddress)
        {
            _channelSource.TrySetResult(context.Channel);
            return base.ConnectAsync(context, remoteAddress, localAddress);
        }

        public override Task DisconnectAsync(IChannelHandlerContext context)
        {
            _channelSource.TrySetCanceled();
            return base.DisconnectAsync(context);
        }
    }
}
