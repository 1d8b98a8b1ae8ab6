using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Calnolin.Logging;
using Talbevia.Contracts;
using Talbevia.Networking.Extensions;
using DotNetty.Transport.Bootstrapping;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking.WebRtc
{
	/// <summary>
	/// Represents a WebRTC network node that awaits connection requests.
	/// </summary>
	public class WebRtcListener : NetworkNodeBase<WebRtcSettings>, IErrorCallback
	{
		#region Fields

		private readonly IEventLoopGroup _childEventGroup;
		private readonly IEventLoopGroup _parentEventGroup;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a WebRTC listener with the specified settings, handlers and logger.
		/// </summary>
		/// <param name="settings">The network node settings to apply.</param>
		/// <param name="handlers">The channel handlers to attach to the network node.</param>
		/// <param name="logger">The logger to attach to the channel.</param>
		public WebRtcListener(WebRtcSettings settings, IList<Func<IChannelHandler>> handlers, ILogger logger) : base(settings, handlers, logger)
		{
			// Accept loops run the server channel; child loops run every accepted channel's
			// pipeline.
			_parentEventGroup = new MultithreadEventLoopGroup((int) settings.AcceptEventLoopCount);
			_childEventGroup = new MultithreadEventLoopGroup((int) settings.ChildEventLoopCount);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the unique identifier of the local WebRTC endpoint.
		/// </summary>
		public string LocalId { get; set; }

		#endregion

		#region Events

		/// <summary>
		/// The event raised when an exception is caught.
		/// </summary>
		public event EventHandler<ErrorEventArgs> Failed;

		#endregion

		#region Methods

		/// <inheritdoc />
		protected override async Task<IChannel> OnStartAsync()
		{
			var bootstrap = new ServerBootstrap();
			bootstrap.Group(_parentEventGroup, _childEventGroup);

			bootstrap.Channel<WebRtcServerChannel>()
				.Option(WebRtcChannelOptions.SignalingSettings, Settings.SignalingSettings)
				.Option(ChannelOption.ConnectTimeout, Settings.ConnectTimeout)
				.Handler(new ActionChannelInitializer<IChannel>(c => InitParentPipeline(c.Pipeline)))
				.ChildHandler(new ActionChannelInitializer<IChannel>(c => { InitChildPipeline(c.Pipeline); }));
			// Binding registers with the signaling server; failures surface from DoBind as an
			// AggregateException.
			var channel = await bootstrap.BindAsync(Settings.LocalEndPoint);

			// The bound address is the id the accepter reports after binding, which can differ
			// from the requested local endpoint.
			LocalId = ((WebRtcEndPoint) channel.LocalAddress).Id;

			return channel;
		}

		void InitParentPipeline(IChannelPipeline pipeline)
		{
			// Placed first so server channel errors, including accepter failures, reach Failed
			// before any other handler.
			pipeline.AddFirst(new ErrorCallbackHandler(this));
		}

		/// <inheritdoc />
		protected override async Task OnStopAsync()
		{
			// Children stop before the parent group so accepted channels wind down while the
			// acceptor still exists.
			await _childEventGroup.ShutdownSafeAsync();
			await _parentEventGroup.ShutdownSafeAsync();
		}

		/// <inheritdoc />
		public Task OnExceptionCaughtAsync(IChannelHandlerContext context, Exception exception)
		{
			// With no subscriber the exception is dropped here.
			Failed?.Invoke(this, new ErrorEventArgs(exception));

			return Task.CompletedTask;
		}
		#endregion
	}
}
