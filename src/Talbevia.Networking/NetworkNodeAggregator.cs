/*
 * Merges several network nodes into one: the constructor builds one node for each factory in the
 * settings, passing every node the same handlers and logger. Starting starts the nodes one after
 * another and wraps their channels in one aggregate channel. Calls on that channel go out to every
 * inner channel, and its state flags are true only when every inner channel agrees. Members that
 * would need a single channel's identity, address, pipeline or configuration throw
 * NotSupportedException. Stopping stops all nodes at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    public class NetworkNodeAggregator : NetworkNodeBase<NetworkNodeAggregatorSettings>
    {
        /// <summary>
        /// Holds nodes in factory order; the list is filled once in the constructor.
        /// </summary>
        private readonly List<INetworkNode> _nodes;

        private class Channel : IChannel
        {
            private const string NotSupportedError = "Operation is not supported by aggregated channel";
            /// <summary>
            /// Copied from the passed sequence, so later changes to that sequence do not reach the
            /// aggregate.
            /// </summary>
            private readonly List<IChannel>      _channels;

            public Channel(IEnumerable<IChannel> channels)
            {
                if(channels == null) throw new ArgumentNullException(nameof(channels));

                _channels = new List<IChannel>(channels);
            }

            /// <summary>
            /// With two inner channels where one is inactive, this is false; the flags below work
            /// the same way.
            /// </summary>
            public bool Active => _channels.All(c => c.Active);

            public DotNetty.Buffers.IByteBufferAllocator Allocator => throw new NotSupportedException(NotSupportedError);

            /// <summary>
            /// Completes once every inner channel has closed; with Task.WhenAll, a fault in any
            /// inner task faults this one.
            /// </summary>
            public Task CloseCompletion => Task.WhenAll(_channels.Select(c => c.CloseCompletion));

            public IChannelConfiguration Configuration => throw new NotSupportedException(NotSupportedError);

            public IEventLoop EventLoop => throw new NotSupportedException(NotSupportedError);

            public IChannelId Id => throw new NotSupportedException(NotSupportedError);

            public bool IsWritable => _channels.TrueForAll(c => c.IsWritable);

            public System.Net.EndPoint LocalAddress => throw new NotSupportedException(NotSupportedError);

            public ChannelMetadata Metadata => throw new NotSupportedException(NotSupportedError);

            public bool Open => _channels.TrueForAll(c => c.Open);

            public IChannel Parent => throw new NotSupportedException(NotSupportedError);

            public IChannelPipeline Pipeline => throw new NotSupportedException(NotSupportedError);

            public bool Registered => _channels.TrueForAll(c => c.Registered);

            public System.Net.EndPoint RemoteAddress => throw new NotSupportedException(NotSupportedError);

            public IChannelUnsafe Unsafe => throw new NotSupportedException(NotSupportedError);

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
                // Calls every inner channel before awaiting any of them, so the operations run
                // side by side. The returned task ends when all of them have ended, and it carries
                // the exceptions of any that failed.
                return Task.WhenAll(_channels.Select(c => c.DeregisterAsync()));
            }

            public Task BindAsync(System.Net.EndPoint localAddress)
            {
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
                // Runs on each channel in list order, then returns the aggregate itself so calls
                // can be chained.
                _channels.ForEach(c => c.Read());
                return this;
            }

            public Task WriteAsync(object message)
            {
                // The same message object goes to every inner channel.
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
        }

        public NetworkNodeAggregator(NetworkNodeAggregatorSettings settings, IList<System.Func<IChannelHandler>> handlers, Calnolin.Logging.ILogger logger) : base(settings, handlers, logger)
        {
            List<NetworkNodeFactory> factories = settings.Factories;
            // Rejects a null or empty list, so the aggregate always has at least one node and at
            // least one inner channel.
            if (factories == null || factories.Count == 0)
            {
                throw new System.ArgumentException(nameof(NetworkNodeAggregatorSettings.Factories));
            }
            // Calls each factory once, in list order.
            _nodes = new List<INetworkNode>(factories.Select(f => f(handlers, logger)));
        }

        public IEnumerable<INetworkNode> Nodes => _nodes; 

        protected override async Task<IChannel> OnStartAsync()
        {
            List<IChannel> channels = new List<IChannel>();
            // Each node is awaited before the next one starts. A failure ends the loop and
            // propagates, so later nodes are not started.
            foreach (INetworkNode n in _nodes)
            {
                channels.Add(await n.StartAsync());
            }
            // Holds one channel for each node, in the same order as the nodes.
            return new Channel(channels);
        }

        protected override Task OnStopAsync()
        {
            // Unlike starting, stopping runs on all nodes at the same time. The task ends when
            // every node has stopped.
            return Task.WhenAll(_nodes.Select(n => n.StopAsync()));
        }
    }
}
