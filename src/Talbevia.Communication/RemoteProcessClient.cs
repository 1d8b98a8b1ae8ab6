/*
 * The helper side of the link: connects over TCP to the loopback port it was given. It raises Exit
 * when the host sends ProcessExitCommand or when the connection drops. Subclasses can add pipeline
 * handlers and connection hooks; the exit-command and connection handlers are appended after the
 * subclass handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Talbevia.Common.Logging;
using Talbevia.Communication.Contracts;
using Talbevia.Networking;
using DotNetty.Transport.Channels;

namespace Talbevia.Communication
{
    public class RemoteProcessClient : CommunicationNodeBase,
        IDataCallback<ProcessExitCommand>, IConnectionCallback
    {
        public RemoteProcessClient(int port)
        {
            // Port must be positive, since it names the host's listening port.
            if (port <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(port));
            }

            Port = port;
        }

        /// <summary>
        /// Raised with the received command, or with a new empty one when the connection is lost.
        /// </summary>
        public event Action<ProcessExitCommand> Exit;

        protected int Port { get; }

        public async Task OnChannelConnectedAsync(IChannelHandlerContext context)
        {
            await OnConnectedAsync(context);
        }

        public async Task OnChannelDisconnectedAsync(IChannelHandlerContext context)
        {
            // Losing the host counts as an exit request and is raised before the subclass
            // disconnect hook.
            FireExitEvent();

            await OnDisconnectedAsync(context);
        }

        public Task OnChannelDataReceiveAsync(IChannelHandlerContext context, ProcessExitCommand data)
        {
            FireExitEvent(data);

            return Task.CompletedTask;
        }

        protected override INetworkNode CreateNetworkNode()
        {
            var settings = new TcpSettings
            {
                RemoteEndPoint = new IPEndPoint(IPAddress.Loopback, Port),
                ChildEventLoopCount = 1
            };

            var handlers = GetHandlers().ToList();

            // Appended after the subclass handlers from GetHandlers.
            handlers.Add(() => new DataCallbackHandler<ProcessExitCommand>(this));
            handlers.Add(() => new ConnectionCallbackHandler(this));

            return new TcpClient(settings, handlers, TalbeviaLogManager.WrapLogger(Logger, nameof(NetworkNode)));
        }

        protected void FireExitEvent(ProcessExitCommand data = null)
        {
            // A disconnect passes null, so subscribers always get a non-null command.
            Exit?.Invoke(data ?? new ProcessExitCommand());
        }

        /// <summary>
        /// Subclass handler factories, listed ahead of the built-in ones.
        /// </summary>
        protected virtual IEnumerable<Func<IChannelHandler>> GetHandlers()
        {
            yield break;
        }

        protected virtual Task OnConnectedAsync(IChannelHandlerContext context)
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnDisconnectedAsync(IChannelHandlerContext context)
        {
            return Task.CompletedTask;
        }
    }
}
