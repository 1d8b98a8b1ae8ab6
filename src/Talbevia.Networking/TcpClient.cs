/*
 * Opens a single outbound TCP connection with DotNetty and shares one RequestContext over it. The
 * constructor builds a private event loop group. OnStartAsync configures a Bootstrap on that
 * group, installs the handler pipeline through InitChildPipeline and connects to the configured
 * remote endpoint. GetRequestContext builds the context lazily from the channel returned by
 * GetChannel. OnStopAsync completes the context before shutting the loop group down, and it takes
 * the same AsyncLock as GetRequestContext, so a context cannot be created while stop is completing
 * the current one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Calnolin.Logging; using Talbevia.Networking.Extensions;
using DotNetty.Transport.Bootstrapping;
using DotNetty.Transport.Channels;
using DotNetty.Transport.Channels.Sockets;
using Nito.AsyncEx;

namespace Talbevia.Networking
{
    public class TcpClient : NetworkNodeBase<TcpSettings>
    {
        private readonly IEventLoopGroup _eventGroup;
        private readonly AsyncLock _locker;

        /// <summary>
        /// Created at most once per instance under _locker; nothing here sets it back to null, even
        /// after OnStopAsync completes it.
        /// </summary>
        private RequestContext _requestContext;

        public TcpClient(TcpSettings settings, IList<Func<IChannelHandler>> handlers)
            : this(settings, handlers, null)
        {
        }

        public TcpClient(TcpSettings settings, IList<Func<IChannelHandler>> handlers, ILogger logger)
            : base(settings, handlers, logger)
        {
            // A count of zero is rejected here, before the value is cast to int and used
            // to size the event loop group.
            if (settings.ChildEventLoopCount <= 0) throw new ArgumentOutOfRangeException(nameof(settings.ChildEventLoopCount));
            _locker = new AsyncLock();
            
            _eventGroup = new MultithreadEventLoopGroup((int)settings.ChildEventLoopCount);
        }
        

        protected override async Task OnStopAsync()
        {
            using (await _locker.LockAsync())
            {
                _requestContext?.Complete(true);
            }

            await _eventGroup.ShutdownSafeAsync();
        }

        protected override async Task<IChannel> OnStartAsync()
        {
            // Checked before any bootstrap work, so a missing remote endpoint fails start without
            // opening a socket.
            if (Settings.RemoteEndPoint == null) throw new InvalidOperationException($"{nameof(Settings.RemoteEndPoint)} is not specified");

            var bootstrap = new Bootstrap();
            bootstrap
                .Group(_eventGroup)
                .Channel<TcpSocketChannel>()
                .Option(ChannelOption.SoReuseaddr, Settings.ReuseAddress)
                .Option(ChannelOption.SoReuseport, Settings.ReusePort)
                .Option(ChannelOption.ConnectTimeout, Settings.ConnectTimeout)
                .Handler(new ActionChannelInitializer<ISocketChannel>(c => InitChildPipeline(c.Pipeline)));
            
            // Without a configured local endpoint the socket binds to any local address with port
            // 0, and the operating system picks the port.
            return await bootstrap.ConnectAsync(Settings.RemoteEndPoint, Settings.LocalEndPoint ?? new IPEndPoint(IPAddress.Any, 0));
        }

        public async Task<RequestContext> GetRequestContext()
        {
            // Fast path without the lock once the context exists; the second check inside the lock
            // stops two concurrent first callers from each creating a context.
            if (_requestContext != null) return _requestContext;

            using (await _locker.LockAsync())
            {
                if (_requestContext != null) return _requestContext;


                var channel = await GetChannel();
                _requestContext = new RequestContext(channel);

                return _requestContext;
            }
        }
    }
}
