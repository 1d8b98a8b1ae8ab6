/*
 * Acts as a DotNetty server channel whose accepting is done by a native PeerAccepter. DoBind
 * creates the accepter, subscribes to it, binds it to the signaling id and records the local
 * endpoint it reports. Each accepted Peer is wrapped in a WebRtcPeer using the configured connect
 * timeout, accepted as a WebRtcChannel on a background task, and then fired into the pipeline as a
 * read. Native failures become pipeline exceptions.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Talbevia.Contracts;
using Talbevia.Networking.Extensions;
using DotNetty.Transport.Channels;
using WebRTC.Link.Interop;

namespace Talbevia.Networking.WebRtc
{
	public class WebRtcServerChannel : AbstractServerChannel
	{
		#region Fields

		private readonly WebRtcChannelConfiguration _config;

		private PeerAccepter _accepter;
		private bool _isClosed;
		private WebRtcEndPoint _localAddress;

		#endregion

		#region Constructors

		public WebRtcServerChannel()
		{
			_isClosed = false;
			_config = new WebRtcChannelConfiguration(this);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The channel is Active only while it holds a bound accepter, because a failed bind and
		/// DoClose both clear it.
		/// </summary>
		public override bool Active => _accepter != null;

		public override IChannelConfiguration Configuration => _config;

		public override bool Open => !_isClosed;

		#endregion

		#region Methods

		static PeerAccepter CreateNativeAccepter(IChannelConfiguration channelConfig)
		{
			var factory = new Factory(new FactoryDependencies());
			var config = new PeerAccepterConfig();
			WebRtcChannel.InitPeerConfig(config, channelConfig);

			return factory.CreatePeerAccepter(config);
		}

		protected override EndPoint LocalAddressInternal => _localAddress;

		/// <summary>
		/// Any event loop is accepted.
		/// </summary>
		protected override bool IsCompatible(IEventLoop eventLoop)
		{
			return true;
		}

		/// <summary>
		/// Every failure, including a wrong endpoint type or a second bind, reaches the caller
		/// wrapped in an AggregateException.
		/// </summary>
		protected override void DoBind(EndPoint localAddress)
		{
			try
			{
				var addr = localAddress as WebRtcEndPoint;
				if (addr == null)
				{
					throw new ArgumentException(nameof(localAddress));
				}

				if (_accepter != null)
				{
					throw new InvalidOperationException("Already bound");
				}

				_accepter = CreateNativeAccepter(Configuration);
				_accepter.PeerAccepted += OnAccept;
				_accepter.Failed += OnFailed;
				try
				{
					_accepter.Bind(addr.ToId());
				}
				catch
				{
					// An accepter that could not bind is let go, so the channel is not Active.
					_accepter.Close();
					_accepter = null;
					throw;
				}
				_localAddress = _accepter.LocalId.ToEndPoint();
			}
			catch (Exception ex)
			{
				throw new AggregateException("Unable to connect to signaling server", ex);
			}
		}

		protected override void DoClose()
		{
			// The null-conditional close means a repeated close, or a close that was never bound,
			// does not throw.
			_accepter?.Close();
			_accepter = null;
			_isClosed = true;
		}

		/// <summary>
		/// Nothing is needed here, because accepted peers are pushed in through OnAccept rather
		/// than polled.
		/// </summary>
		protected override void DoBeginRead()
		{
		}

		public void OnAccept(Peer peer)
		{
			// Each accepted peer gets its own WebRtcPeer, whose accept wait is bounded by the
			// channel's ConnectTimeout.
			var channel = new WebRtcChannel(this, new WebRtcPeer(peer, Configuration.ConnectTimeout));

			// The accept runs off the native callback thread; if DoAccept throws, the channel is
			// never fired: DoAccept has closed it, and the exception is reported here.
			Task.Run(async () =>
			{
				try
				{
					await channel.DoAccept();
				}
				catch (Exception ex)
				{
					Pipeline.FireExceptionCaught(ex);
					return;
				}

				Pipeline.FireChannelRead(channel);
				Pipeline.FireChannelReadComplete();
			});
		}

		void OnFailed(string error)
		{
			Pipeline.FireExceptionCaught(new Exception(error));
		}

		#endregion
	}
}
