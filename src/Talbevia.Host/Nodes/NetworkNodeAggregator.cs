/*
 * Combines several network nodes into one. Each factory in the settings builds a node from the
 * same handler list and logger. The nodes start one after another, and the channels they return
 * are wrapped in a composite channel. That channel forwards each operation to every inner channel
 * and joins the results. It throws for members that only make sense for a single channel, such as
 * addresses, pipeline or event loop. Stopping runs all node stops at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talbevia.Networking;
using Calnolin.Logging;
using DotNetty.Buffers;
using DotNetty.Transport.Channels;

namespace Talbevia.Nodes
{
    /// <summary>
    /// Builds one node from the shared handler factories and logger. The aggregator calls each such
    /// factory once, in list order.
    /// </summary>
    delegate INetworkNode NetworkNodeFactory(IList<Func<IChannelHandler>> handlers, ILogger logger);

    internal class NetworkNodeAggregator : NetworkNodeBase<NetworkNodeAggregatorSettings>
    {
        public NetworkNodeAggregator(NetworkNodeAggregatorSettings settings,
            IList<Func<IChannelHandler>> handlers,
            ILogger logger) : base(settings, handlers, logger)
        {
            var factories = settings.Factories;
            // An empty factory list is rejected, so once started the aggregated channel wraps at
            // least one inner channel.
            if (factories == null || factories.Count == 0)
                throw new ArgumentException(nameof(settings.Factories));

            _nodes = new List<INetworkNode>(factories.Select(f => f(handlers, logger)));
        }

        public IEnumerable<INetworkNode> Nodes => _nodes;


        /// <summary>
        /// Nodes start one at a time in factory order. If a start throws, later nodes are not
        /// started, and nodes already started stay running because nothing stops them here.
        /// </summary>
        protected override async Task<IChannel> OnStartAsync()
        {
            var channels = new List<IChannel>();
            foreach (var node in _nodes)
                channels.Add(await node.StartAsync());

            return new Channel(channels);
        }

        protected override Task OnStopAsync()
        {
            // Stops run concurrently. The returned task faults if any stop fails, but only after
            // all of them have finished.
            return Task.WhenAll(_nodes.Select(n => n.StopAsync()));
        }


        private class Channel : IChannel
        {
            private const string NotSupportedError = "Operation is not supported by aggregated channel";

            public Channel(IEnumerable<IChannel> channels)
            {
                if (channels == null)
                    throw new ArgumentNullException(nameof(channels));

                _channels = new List<IChannel>(channels);
            }

            /// <summary>
            /// Every channel must be active. The other boolean members follow the same rule, so one
            /// inactive, closed or unwritable channel makes the whole channel report false.
            /// </summary>
            public bool Active => _channels.All(c => c.Active);

            public IByteBufferAllocator Allocator
            {
                get { throw new NotSupportedException(NotSupportedError); }
            }

            /// <summary>
            /// Completes only when every inner channel has closed.
            /// </summary>
            public Task CloseCompletion => Task.WhenAll(_channels.Select(c => c.CloseCompletion));

            public IChannelConfiguration Configuration
            {
                get { throw new NotSupportedException(NotSupportedError); }
            }

            public IEventLoop EventLoop
            {
                get { throw new NotSupportedException(NotSupportedError); }
            }

            public IChannelId Id
            {
                get { throw new NotSupportedException(NotSupportedError); }
            }

            public bool IsWritable => _channels.TrueForAll(c => c.IsWritable);

            public System.Net.EndPoint LocalAddress
            {
                get { throw new NotSupportedException(NotSupportedError); }
            }

            public ChannelMetadata Metadata
            {
                get { throw new NotSupportedException(NotSupportedError); }
            }

            public bool Open => _channels.TrueForAll(c => c.Open);

            public IChannel Parent
            {
                get { throw new NotSupportedException(NotSupportedError); }
            }

            public IChannelPipeline Pipeline
            {
                get { throw new NotSupportedException(NotSupportedError); }
            }

            public bool Registered => _channels.TrueForAll(c => c.Registered);

            public System.Net.EndPoint RemoteAddress
            {
                get { throw new NotSupportedException(NotSupportedError); }
            }

            public IChannelUnsafe Unsafe
            {
                get { throw new NotSupportedException(NotSupportedError); }
            }


            public DotNetty.Common.Utilities.IAttribute<T> GetAttribute<T>(DotNetty.Common.Utilities.AttributeKey<T> key) where T : class
            {
                throw new NotSupportedException(NotSupportedError);
            }

            public bool HasAttribute<T>(DotNetty.Common.Utilities.AttributeKey<T> key) where T : class
            {
                throw new NotSupportedException(NotSupportedError);
            }

            public int CompareTo(IChannel other)
            {
                return 0;
            }

            public Task DeregisterAsync()
            {
                // Each task-returning method starts its operation on every channel at once and
                // completes when all finish. A failure in one channel faults the combined task but
                // does not stop the others.
                return Task.WhenAll(_channels.Select(c => c.DeregisterAsync()));
            }

            public Task BindAsync(System.Net.EndPoint localAddress)
            {
                // Every inner channel binds to the same local address.
                return Task.WhenAll(_channels.Select(c => c.BindAsync(localAddress)));
            }

            public Task ConnectAsync(System.Net.EndPoint remoteAddress)
            {
                return Task.WhenAll(_channels.Select(c => c.ConnectAsync(remoteAddress)));
            }

            public Task ConnectAsync(System.Net.EndPoint remoteAddress, System.Net.EndPoint localAddress)
            {
                return Task.WhenAll(_channels.Select(c => c.ConnectAsync(remoteAddress, localAddress)));
            }

            public Task DisconnectAsync()
            {
                return Task.WhenAll(_channels.Select(c => c.DisconnectAsync()));
            }

            public Task CloseAsync()
            {
                return Task.WhenAll(_channels.Select(c => c.CloseAsync()));
            }

            public IChannel Read()
            {
                // Read and Flush act synchronously on each channel in list order and return the
                // composite itself for chaining.
                _channels.ForEach(c => c.Read());

                return this;
            }

            public Task WriteAsync(object message)
            {
                // The same message object goes to every channel.
                return Task.WhenAll(_channels.Select(c => c.WriteAsync(message)));
            }

            public IChannel Flush()
            {
                _channels.ForEach(c => c.Flush());

                return this;
            }

            public Task WriteAndFlushAsync(object message)
            {
                return Task.WhenAll(_channels.Select(c => c.WriteAndFlushAsync(message)));
            }

            private readonly List<IChannel> _channels;
        }

        private readonly List<INetworkNode> _nodes;
    }
}
