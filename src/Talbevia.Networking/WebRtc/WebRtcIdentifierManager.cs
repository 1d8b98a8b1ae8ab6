using System.Threading.Tasks;
using Talbevia.Contracts;
using Talbevia.Networking.Extensions;
using WebRTC.Link.Interop;

namespace Talbevia.Networking.WebRtc
{
	// A wrapper class that wraps SignalingIdManager and checks endpoints using the signaling server.
	public class WebRtcIdentifierManager
	{
		#region Fields

		private readonly ISignalingIdManager _manager;

		#endregion

		#region Constructors

		// Constructs a WebRTC signaling identifier manager with the specified signaling server settings.
		public WebRtcIdentifierManager(WebRtcSignalingSettings.SignalingServerSettings signalingServer)
		{
			// Each manager builds its own factory; nothing here is shared with the peer accepter
			// or peers.
			var factory = new Factory(new FactoryDependencies());

			var managerConfig = new SignalingIdManagerConfig
			{
				Server = new global::WebRTC.Link.Interop.SignalingServer
				{
					Url = signalingServer.Url,
					Username = signalingServer.Username,
					Password = signalingServer.Password,
					Timeout = 10000,
					UseSameWsUrl = true
				}
			};

			// The manager is created once per instance and reused by every check, register and
			// resolve call.
			_manager = factory.CreateIdManager(managerConfig);
		}

		#endregion

		#region Methods

		// Checks the specified WebRTC endpoint for validity.
		// endPoint: The WebRTC endpoint to be checked.
		public void Check(WebRtcEndPoint endPoint)
		{
			// The endpoint is converted to a native id first; ToId throws ArgumentNullException on
			// a null endpoint before the server is contacted.
			_manager.Check(endPoint.ToId());
		}

		// Checks the specified WebRTC endpoint for validity.
		// endPoint: The WebRTC endpoint to be checked.
		// Returns: A task that represents the asynchronous check operation to be executed.
		public Task CheckAsync(WebRtcEndPoint endPoint)
		{
			// The native call blocks, so the async variants push it onto the thread pool instead
			// of making it non-blocking.
			return Task.Run(() => Check(endPoint));
		}

		// Registers a new WebRTC endpoint.
		// endPoint: The WebRTC endpoint to register.
		// Returns: The registered WebRTC endpoint.
		public WebRtcEndPoint Register(WebRtcEndPoint endPoint)
		{
			// The returned endpoint is built from the id the server hands back, so it may differ
			// from the one passed in.
			return _manager.Register(endPoint.ToId()).ToEndPoint();
		}

		// Registers a new WebRTC endpoint.
		// endPoint: The WebRTC endpoint to register.
		// Returns: A task that represents the asynchronous registering operation to be executed.
		public Task<WebRtcEndPoint> RegisterAsync(WebRtcEndPoint endPoint)
		{
			return Task.Run(() => Register(endPoint));
		}

		// Resolves the remote and local identifiers of the specified WebRTC endpoint to obtain a valid identifier.
		// endPoint: The WebRTC endpoint to resolve.
		// Returns: The WebRTC endpoint with resolved identifiers.
		public WebRtcEndPoint Resolve(WebRtcEndPoint endPoint)
		{
			// Resolution goes to the signaling server; the result is a new endpoint object, not
			// the argument updated in place.
			return _manager.Resolve(endPoint.ToId()).ToEndPoint();
		}

		// Resolves the remote and local identifiers of the specified WebRTC endpoint to obtain a valid identifier.
		// endPoint: The WebRTC endpoint to resolve.
		// Returns: A task that represents the asynchronous resolving operation to be executed.
		public Task<WebRtcEndPoint> ResolveAsync(WebRtcEndPoint endPoint)
		{
			return Task.Run(() => Resolve(endPoint));
		}

		#endregion
	}
}
