/*
 * Adapts a WebRTC peer to a DotNetty channel, so the normal pipeline can send and receive bytes
 * over a data connection set up through a signaling server. Incoming data from the peer's callback
 * is copied into buffers and queued, and DoBeginRead drains the queue into the pipeline when a
 * read is requested. Outgoing buffers are copied into pinned arrays and handed to the peer in
 * DoWrite. A client channel creates its peer during connect through UnsafeChannel, while a channel
 * built with a parent gets its peer in the constructor and is brought up by DoAccept. A channel
 * takes one peer for its lifetime, and DoClose detaches it, closes it and drains the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Talbevia.Contracts;
using DotNetty.Buffers;
using DotNetty.Common.Utilities;
using DotNetty.Transport.Channels;
using WebRTC.Link.Interop;

namespace Talbevia.Networking.WebRtc
{
    public class WebRtcChannel : AbstractChannel
    {
        private readonly IChannelConfiguration _config;
        /// <summary>
        /// Holds buffers that arrived from the peer but have not yet gone through the pipeline;
        /// each queued buffer carries two references.
        /// </summary>
        private readonly BlockingCollection<IByteBuffer> _inboundQueue;
        private EndPoint _localAddress;
        private WebRtcPeer _peer;
        private EndPoint _remoteAddress;
        /// <summary>
        /// Moves from Open to Connected after a successful connect or accept, and to Closed in
        /// DoClose; Active and Open are derived from it.
        /// </summary>
        private volatile State _state;

        private volatile bool _isConnecting;
        /// <summary>
        /// Set while DoBeginRead is draining, so a read requested from inside a handler returns at
        /// once instead of nesting.
        /// </summary>
        private volatile bool _isReading;
        /// <summary>
        /// Read by OnPeerDataReceived, which requests a read only after registration.
        /// </summary>
        private volatile bool _isRegistered;
        private volatile bool _isRelayUsed;

        /// <summary>
        /// Copies the channel's connect timeout, signaling server and ICE servers into the native
        /// peer configuration, and throws if the signaling settings or their server are missing.
        /// For example, a 5-second timeout gives a signaling timeout of 5000.
        /// </summary>
        internal static void InitPeerConfig(PeerConfig peerConfig, IChannelConfiguration channelConfig)
        {
            if (peerConfig == null) throw new ArgumentNullException(nameof(peerConfig));
            if (channelConfig == null) throw new ArgumentNullException(nameof(channelConfig));

            // A negative connect timeout is read as no limit and becomes TimeSpan.MaxValue; the
            // milliseconds are capped at the largest uint, which the signaling server takes as no
            // limit.
            var connectTimeout = channelConfig.ConnectTimeout < TimeSpan.Zero ? TimeSpan.MaxValue : channelConfig.ConnectTimeout;

            var signalingSettings = channelConfig.GetOption(WebRtcChannelOptions.SignalingSettings);
            if (signalingSettings == null) throw new ArgumentException(nameof(signalingSettings));

            var signalingServer = signalingSettings.SignalingServer;
            if (signalingServer == null) throw new ArgumentException(nameof(signalingServer));

            peerConfig.UseCommonFactory = true;
            peerConfig.PeerFactoryConfig = new PeerFactoryConfig
            {
                EnableDefaultAudioDeviceModule = false
            };
            peerConfig.SignalingConfig = new SignalingChannelConfig
            {
                Server = new SignalingServer
                {
                    Url = signalingServer.Url,
                    Username = signalingServer.Username,
                    Password = signalingServer.Password,
                    Timeout = (uint)Math.Min(connectTimeout.TotalMilliseconds, uint.MaxValue),
                    UseSameWsUrl = true
                }
            };

            // ICE servers are appended to any list already on the config rather than replacing it;
            // each server's URLs are copied into a new list.
            if (signalingSettings.IceServers != null)
            {
                peerConfig.IceServers = peerConfig.IceServers ?? new System.Collections.Generic.List<IceServer>();
                foreach (var iceServerSettings in signalingSettings.IceServers)
                {
                    peerConfig.IceServers.Add(new IceServer
                    {
                        Urls = iceServerSettings.Urls.ToList(),
                        Username = iceServerSettings.Username,
                        Password = iceServerSettings.Password
                    });
                }
            }
        }

        private static Peer CreateNativePeer(IChannelConfiguration channelConfig)
        {
            // A new factory is built for every peer.
            var factory = new Factory(new FactoryDependencies());
            var peerConfig = new PeerConfig();
            InitPeerConfig(peerConfig, channelConfig);

            return factory.CreatePeer(peerConfig);
        }

        public WebRtcChannel()
            : this(null, null)
        {
        }

        internal WebRtcChannel(IChannel parent, WebRtcPeer peer)
            : base(parent)
        {
            // A channel with a parent gets its peer now; a client channel has none until
            // DoConnect.
            if (parent != null)
            {
                AssignPeer(peer);
            }

            _state = State.Open;
            _inboundQueue = new BlockingCollection<IByteBuffer>(new ConcurrentQueue<IByteBuffer>());
            // With AutoRead off, reads are requested explicitly: from DoRegister, from
            // OnPeerDataReceived and after connect.
            _config = new WebRtcChannelConfiguration(this) { AutoRead = false };
        }

        public override bool Active => _state == State.Connected;

        public override IChannelConfiguration Configuration => _config;

        /// <summary>
        /// Declares no separate disconnect, so DotNetty turns a disconnect request on this channel
        /// into a close.
        /// </summary>
        public override ChannelMetadata Metadata => new ChannelMetadata(false);

        public override bool Open => _state != State.Closed;

        protected override EndPoint LocalAddressInternal => _localAddress;

        protected override EndPoint RemoteAddressInternal => _remoteAddress;

        public bool IsRelayUsed => _isRelayUsed;

        protected override IChannelUnsafe NewUnsafe()
        {
            return new UnsafeChannel(this);
        }

        /// <summary>
        /// The channel does no socket work on the event loop itself, so any loop type is accepted.
        /// </summary>
        protected override bool IsCompatible(IEventLoop eventLoop)
        {
            return true;
        }

        protected override void DoBind(EndPoint localAddress)
        {
            // Binding is not supported; local addresses come from the peer after connect or
            // accept.
            throw new NotSupportedException();
        }

        protected override void DoRegister()
        {
            _isRegistered = true;
            // Read once registration has finished: DoRegister runs before the channel's handlers
            // are added, and what an accepted channel has queued would pass them by.
            EventLoop.Execute(() => Pipeline.Read());
        }

        protected override void DoDisconnect()
        {
            DoClose();
        }

        protected override void DoClose()
        {
            // Failures while detaching or closing the peer are swallowed, so the queue is still
            // drained and the state still set to Closed.
            try
            {
                _peer.DataReceived -= OnPeerDataReceived;
                _peer.IceStateChanged -= OnPeerIceStateChanged;
                _peer.Close();
            }
            catch
            {
                // ignored
            }

            // After CompleteAdding, any new incoming data is dropped; buffers still in the queue
            // are released here, both their references, as no pipeline takes one.
            _inboundQueue.CompleteAdding();
            while (_inboundQueue.TryTake(out IByteBuffer buf))
            {
                buf.Release(2);
            }
            _state = State.Closed;
        }

        protected override void DoBeginRead()
        {
            // Returns at once on a nested call, or once DoClose has completed the queue.
            if (_isReading || _inboundQueue.IsCompleted) return;

            IChannelPipeline pipeline = Pipeline;
            try
            {
                _isReading = true;
                while (_inboundQueue.TryTake(out IByteBuffer buf))
                {
                    try
                    {
                        pipeline.FireChannelRead(buf);
                    }
                    finally
                    {
                        // Gives back the channel's own reference; the one passed with
                        // FireChannelRead belongs to the pipeline.
                        buf.Release();
                    }
                }
            }
            finally
            {
                _isReading = false;
            }
            // Fired after each drain, even when the queue was empty.
            pipeline.FireChannelReadComplete();
        }

        protected override void DoWrite(ChannelOutboundBuffer input)
        {
            while (true)
            {
                object msg = input.Current;
                if (msg == null)
                {
                    break;
                }

                Exception err = null;
                try
                {
                    IByteBuffer buf = msg as IByteBuffer;
                    if (buf == null)
                    {
                        throw new Exception("Invalid outbound message type");
                    }

                    int size = buf.ReadableBytes;
                    // An empty buffer is skipped, but the finally below still runs on continue and
                    // removes it as written.
                    if (size == 0)
                    {
                        continue;
                    }

                    var data = new byte[size];
                    buf.ReadBytes(data);
                    // The array is pinned so its address stays fixed while the native peer reads
                    // it; the handle is freed even if sending fails.
                    GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                    try
                    {
                        _peer.SendData(handle.AddrOfPinnedObject(), data.Length);
                    }
                    finally
                    {
                        handle.Free();
                    }
                }
                catch (Exception exception)
                {
                    err = exception;
                }
                finally
                {
                    if (err != null)
                    {
                        // Fails the write promise of only this message with the error; the loop
                        // goes on with the next one.
                        input.Remove(err);
                    }
                    else
                    {
                        input.Remove();
                    }
                }
            }
        }

        private void OnPeerDataReceived(IntPtr data, int size)
        {
            // Allocates a buffer for size bytes and copies the native data into its backing array
            // at its offset. Setting the writer index to size, say 1200, makes bytes 0 to 1199
            // readable.
            IByteBuffer buf = Allocator.Buffer(size);
            Marshal.Copy(data, buf.Array, buf.ArrayOffset, size);
            buf.SetWriterIndex(size);

            // The extra reference, taken before the buffer can be read from the queue, is given
            // back by the Release in DoBeginRead or DoClose; a closed channel drops the buffer.
            buf.Retain();
            try
            {
                _inboundQueue.Add(buf);
            }
            catch (InvalidOperationException)
            {
                buf.Release(2);
                return;
            }

            // Data that arrives before registration waits in the queue for the read that
            // DoRegister posts.
            if (_isRegistered) Pipeline.Read();
        }

        private void OnPeerIceStateChanged(PeerIceState state)
        {
            try
            {
                // Only the Closed ICE state acts, by disconnecting the channel; failures from that
                // call are ignored.
                if (state == PeerIceState.Closed)
                {
                    DisconnectAsync();
                }
            }
            catch
            {
                // ignored
            }
        }

        protected async Task DoConnect(EndPoint remoteAddress, EndPoint localAddress)
        {
            var remoteEp = remoteAddress as WebRtcEndPoint;
            var localEp = localAddress as WebRtcEndPoint;
            if (remoteEp == null) throw new ArgumentException(nameof(remoteAddress));
            // Without a local WebRtcEndPoint, a new one is made from a random GUID string.
            if (localEp == null) localEp = new WebRtcEndPoint(Guid.NewGuid().ToString());

            // AssignPeer throws if a peer is already set, so a channel can connect only once.
            AssignPeer(new WebRtcPeer(CreateNativePeer(Configuration), Configuration.ConnectTimeout));
            await _peer.ConnectAsync(remoteEp, localEp);

            _isRelayUsed = _peer.IsRelayUsed;
            // The peer supplies only IP addresses, so both endpoints carry port 0.
            _localAddress = new IPEndPoint(_peer.LocalAddress, 0);
            _remoteAddress = new IPEndPoint(_peer.RemoteAddress, 0);
            _state = State.Connected;

            // The connect path fires ChannelActive here; DoAccept does not fire it.
            Pipeline.FireChannelActive();
        }

        internal async Task DoAccept()
        {
            // Requires a peer that is already assigned, as the constructor does for a channel with
            // a parent.
            if (_peer == null)
            {
                throw new InvalidOperationException("Peer is not assigned");
            }

            try
            {
                await _peer.AcceptAsync();
            }
            catch
            {
                // As with a failed connect, a failed accept closes the channel and its peer.
                DoClose();
                throw;
            }

            _isRelayUsed = _peer.IsRelayUsed;
            _localAddress = new IPEndPoint(_peer.LocalAddress, 0);
            _remoteAddress = new IPEndPoint(_peer.RemoteAddress, 0);
            _state = State.Connected;
        }

        /// <summary>
        /// Subscribes the channel to the peer's data and ICE-state events; DoClose unsubscribes
        /// them.
        /// </summary>
        private void AssignPeer(WebRtcPeer peer)
        {
            if (peer == null) throw new ArgumentNullException(nameof(peer));
            if (_peer != null)
            {
                throw new InvalidOperationException("Channel cannot be reused");
            }

            _peer = peer;
            _peer.DataReceived += OnPeerDataReceived;
            _peer.IceStateChanged += OnPeerIceStateChanged;
        }

        private enum State
        {
            Open,
            Bound,
            Connected,
            Closed
        }

        /// <summary>
        /// Overrides connect so that connecting runs the asynchronous peer handshake in DoConnect.
        /// </summary>
        private class UnsafeChannel : AbstractUnsafe
        {
            private readonly WebRtcChannel _localChannel;

            public UnsafeChannel(WebRtcChannel channel)
                : base(channel)
            {
                _localChannel = channel;
            }

            public override async Task ConnectAsync(EndPoint remoteAddress, EndPoint localAddress)
            {
                // A second connect while one is in progress fails with ConnectionPendingException.
                if (_localChannel._isConnecting) 
                    throw new ConnectionPendingException();

                _localChannel._isConnecting = true;
                try
                {
                    await _localChannel.DoConnect(remoteAddress, localAddress);
                }
                catch
                {
                    // A failed connect closes the channel, releasing the peer and any queued data,
                    // before the error is rethrown.
                    _localChannel.DoClose();
                    throw;
                }
                finally
                {
                    _localChannel._isConnecting = false;
                }

                // Drains any data that arrived during the handshake, now that the channel is
                // active.
                BeginRead();
            }
        }
    }
}
