/*
 * Connects one WebRtcChannel to a remote endpoint through a DotNetty Bootstrap on its own event
 * loop group, and shares a single RequestContext over that channel. The configured connect timeout
 * and signaling settings are set as channel options. The channel's configuration holds them and
 * reads them when it creates its peer. GetRequestContext creates the context lazily from
 * GetChannel under an AsyncLock, and OnStopAsync completes it under the same lock before shutting
 * the loop group down.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calnolin.Logging;
using Talbevia.Networking.Extensions;
using DotNetty.Transport.Bootstrapping;
using DotNetty.Transport.Channels;
using Nito.AsyncEx;

namespace Talbevia.Networking.WebRtc
{
    public class WebRtcClient : NetworkNodeBase<WebRtcSettings>
    {
        private readonly IEventLoopGroup _eventGroup;
        private readonly AsyncLock _locker;
        private RequestContext _requestContext;

        public WebRtcClient(WebRtcSettings settings, IList<Func<IChannelHandler>> handlers, ILogger logger)
            : base(settings, handlers, logger)
        {
            // A loop count of zero is rejected here, before it is cast to int.
            if (settings.ChildEventLoopCount <= 0) throw new ArgumentOutOfRangeException(nameof(settings.ChildEventLoopCount));
            _locker = new AsyncLock();

            _eventGroup = new MultithreadEventLoopGroup((int) settings.ChildEventLoopCount);
        }

        protected override async Task<IChannel> OnStartAsync()
        {
            var bootstrap = new Bootstrap();
            bootstrap.Group(_eventGroup);
            bootstrap.Channel<WebRtcChannel>();
            bootstrap.Option(ChannelOption.ConnectTimeout, Settings.ConnectTimeout);
            bootstrap.Option(WebRtcChannelOptions.SignalingSettings, Settings.SignalingSettings);
            bootstrap.Handler(new ActionChannelInitializer<IChannel>(c => { InitChildPipeline(c.Pipeline); }));

            // No local endpoint is given, so the channel makes one from a random GUID.
            return await bootstrap.ConnectAsync(Settings.RemoteEndPoint);
        }

        protected override async Task OnStopAsync()
        {
            using (await _locker.LockAsync())
            {
                // Done under the lock so a context being created at the same moment is not missed;
                // the loop group is shut down only after the lock is released.
                _requestContext?.Complete(true);
            }

            await _eventGroup.ShutdownSafeAsync();
        }

        public async Task<RequestContext> GetRequestContext()
        {
            // Lock-free fast path once the context exists; the recheck inside the lock keeps
            // concurrent first calls from building two contexts.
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
