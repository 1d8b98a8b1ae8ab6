/*
 * Lets connection events be handled by two plain delegates, wrapped in a private
 * IConnectionCallback that the ConnectionCallbackHandler base drives.
 */
using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    public class ConnectionCallbackDelegateHandler : ConnectionCallbackHandler
    {
        private class ConnectionCallback : IConnectionCallback
        {
            private readonly CallbackFunc _connected;
            private readonly CallbackFunc _disconnected;

            public ConnectionCallback(CallbackFunc connected, CallbackFunc disconnected)
            {
                _connected    = connected;
                _disconnected = disconnected;
            }

            public Task OnChannelConnectedAsync(IChannelHandlerContext context)
            {
                // Either delegate may be null; its event then completes at once and the base
                // handler simply passes it on.
                return _connected == null ? Task.CompletedTask : _connected(context);
            }

            public Task OnChannelDisconnectedAsync(IChannelHandlerContext context)
            {
                return _disconnected == null ? Task.CompletedTask : _disconnected(context);
            }
        }

        public ConnectionCallbackDelegateHandler(CallbackFunc connected, CallbackFunc disconnected) : base(new ConnectionCallback(connected, disconnected))
        {
        }

        public delegate Task CallbackFunc(IChannelHandlerContext context);
    }
}
