/*
 * Accepts inbound TCP connections with a DotNetty ServerBootstrap bound to the configured local
 * endpoint. The parent event loop group runs the listening socket and accepts connections. The
 * child group runs each accepted connection, whose pipeline is built by InitChildPipeline.
 * Stopping shuts the child group down before the parent group.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnolin.Logging; using Talbevia.Networking.Extensions;
using DotNetty.Transport.Bootstrapping;
using DotNetty.Transport.Channels;
using DotNetty.Transport.Channels.Sockets;

namespace Talbevia.Networking
{
    public class TcpListener : NetworkNodeBase<TcpSettings>
    {
        private readonly IEventLoopGroup _childEventGroup;
        private readonly IEventLoopGroup _parentEventGroup;

        public TcpListener(TcpSettings settings, IList<Func<IChannelHandler>> handlers)
            : this(settings, handlers, null)
        {
        }

        public TcpListener(TcpSettings settings, IList<Func<IChannelHandler>> handlers, ILogger logger)
            : base(settings, handlers, logger)
        {
            _parentEventGroup = new MultithreadEventLoopGroup((int)settings.AcceptEventLoopCount);
            _childEventGroup = new MultithreadEventLoopGroup((int)settings.ChildEventLoopCount);
        }

        protected override async Task<IChannel> OnStartAsync()
        {
            var bootstrap = new ServerBootstrap();
            bootstrap.Group(_parentEventGroup, _childEventGroup);
            bootstrap.Channel<TcpServerSocketChannel>();
            bootstrap.Option(ChannelOption.SoReuseaddr, Settings.ReuseAddress);
            bootstrap.Option(ChannelOption.SoReuseport, Settings.ReusePort);
            // Sets how many pending connections the operating system may queue before they are
            // accepted.
            bootstrap.Option(ChannelOption.SoBacklog, Settings.BackLog);
            // Applied to each accepted connection, not to the listening channel itself.
            bootstrap.ChildHandler(new ActionChannelInitializer<IChannel>(c => InitChildPipeline(c.Pipeline)));

            return await bootstrap.BindAsync(Settings.LocalEndPoint);
        }

        protected override async Task OnStopAsync()
        {
            // Accepted connections stop first, then the group that accepted them.
            await _childEventGroup.ShutdownSafeAsync();
            await _parentEventGroup.ShutdownSafeAsync();
        }
    }
}
