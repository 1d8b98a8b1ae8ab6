/*
 * Wraps a native Peer and turns its callbacks into awaitable readiness. A connection counts as
 * ready once ICE reports Connected, the single data channel reports Open, and a stats report
 * yields the active ICE pair; WaitConnectionAsync awaits these in that order. ConnectAsync drives
 * the outgoing side by binding, creating the channel and connecting, while AcceptAsync only waits,
 * with the channel arriving through DataChannelReceived. Data goes out through SendData and comes
 * in through DataReceived, both tied to the channel held under _channelLocker. Close cancels any
 * waiting and releases the native objects.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Talbevia.Common;
using Talbevia.Common.Extensions;
using Talbevia.Contracts;
using Talbevia.Networking.Extensions;
using DotNetty.Transport.Channels;
using WebRTC.Link.Interop;

namespace Talbevia.Networking.WebRtc
{
	class WebRtcPeer
	{
		#region Static Fields

		const string DataChannelName = "message#904e643025014b2ebffa285aa2705748";

		#endregion

		#region Fields

		readonly object _channelLocker;
		readonly TaskCompletionSource<object> _channelOpenedPromise;
		readonly TaskCompletionSource<object> _iceConnectedPromise;
		readonly Peer _peer;
		readonly TaskCompletionSource<IStats> _statsReceivedPromise;
		readonly TimeSpan _timeout;

		IDataChannel _channel;

		#endregion

		#region Constructors

		public WebRtcPeer(Peer peer, TimeSpan timeout)
		{
			if (peer == null)
			{
				throw new ArgumentNullException(nameof(peer));
			}

			_channelLocker = new object();
			// Each promise completes once, and the Try calls turn later callbacks into no-ops.
			// RunContinuationsAsynchronously keeps awaiting code from running inline on the thread
			// that completes the promise.
			_iceConnectedPromise =
				new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
			_channelOpenedPromise =
				new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
			_statsReceivedPromise =
				new TaskCompletionSource<IStats>(TaskCreationOptions.RunContinuationsAsynchronously);
			_peer = peer;
			// This subscription lets an accepted peer pick up a channel opened by the remote side.
			_peer.DataChannelReceived += SetDataChannel;
			_peer.IceStateChanged += OnIceStateChanged;
			_peer.StatsReceived += OnStatsReceived;
			_peer.Failed += OnError;
			_timeout = timeout;
		}

		#endregion

		#region Properties

		public IPAddress LocalAddress { get; private set; }

		public IPAddress RemoteAddress { get; private set; }

		public bool IsRelayUsed { get; private set; }

		#endregion

		#region Events

		public event Action<IntPtr, int> DataReceived;
		public event Action<PeerIceState> IceStateChanged;

		#endregion

		#region Methods

		public Task AcceptAsync()
		{
			// Unlike ConnectAsync, this starts nothing and only waits for readiness, bounded by
			// the constructor's timeout.
			return WaitConnectionAsync().WaitAsync(_timeout);
		}

		public void Close()
		{
			// Cancelling first ends any pending AcceptAsync or ConnectAsync wait as cancelled;
			// promises that have already completed stay as they are.
			_iceConnectedPromise.TrySetCanceled();
			_channelOpenedPromise.TrySetCanceled();
			_statsReceivedPromise.TrySetCanceled();

			ClearDataChannel();

			_peer.Close();
			_peer.Dispose();
		}

		public async Task ConnectAsync(WebRtcEndPoint remoteEndPoint, WebRtcEndPoint localEndPoint)
		{
			if (localEndPoint == null)
			{
				throw new ArgumentNullException(nameof(localEndPoint));
			}

			if (remoteEndPoint == null)
			{
				throw new ArgumentNullException(nameof(remoteEndPoint));
			}

			// A bind failure is rethrown as a plain Exception that keeps only the original
			// message.
			try
			{
				_peer.Bind(localEndPoint.Id);
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to connect to signaling server: " + ex.Message);
			}

			try
			{
				var config = new DataChannelConfig {Label = DataChannelName, Ordered = true, Reliable = true};
				// The channel is set before Connect so its handlers are attached before
				// connecting; any channel received later through DataChannelReceived is then
				// ignored.
				SetDataChannel(_peer.CreateDataChannel(config));
				_peer.Connect(remoteEndPoint.ToId());
				await WaitConnectionAsync().WaitAsync(_timeout);
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to connect to remote peer: " + ex.Message);
			}
		}

		public void OnDataChannelDataReceived(IntPtr data, int size)
		{
			DataReceived?.Invoke(data, size);
		}

		public void OnError(string error)
		{
			var ex = new Exception(error);
			// An error faults the ICE and channel promises but leaves the stats promise alone.
			_iceConnectedPromise.TrySetException(ex);
			_channelOpenedPromise.TrySetException(ex);
		}

		public void OnIceStateChanged(PeerIceState state)
		{
			// Other ICE states are only forwarded. Once the promise has completed, a later
			// Connected or Failed state leaves it unchanged.
			if (state == PeerIceState.Connected)
			{
				_iceConnectedPromise.TrySetResult(null);
			}
			else if (state == PeerIceState.Failed)
			{
				_iceConnectedPromise.TrySetException(new Exception("ICE failed"));
			}

			IceStateChanged?.Invoke(state);
		}

		public void SendData(IntPtr data, int size)
		{
			// The lock stops ClearDataChannel from disposing the channel in the middle of a send.
			// A missing channel and a channel that is not Open throw different exceptions.
			lock (_channelLocker)
			{
				if (_channel == null)
				{
					throw new InvalidOperationException("Channel is not set");
				}

				if (_channel.State != DataChannelState.Open)
				{
					throw new ClosedChannelException();
				}

				_channel.SendData(data, size);
			}
		}

		void ClearDataChannel()
		{
			lock (_channelLocker)
			{
				if (_channel != null)
				{
					_channel.Close();
					_channel.DataReceived -= OnDataChannelDataReceived;
					_channel.StateChanged -= OnDataChannelStateChanged;
					_channel.Dispose();
				}

				_channel = null;
			}
		}

		void OnDataChannelStateChanged(DataChannelState state)
		{
			if (state == DataChannelState.Open)
			{
				_channelOpenedPromise.TrySetResult(null);
			}
		}

		void OnStatsReceived(IStats stats)
		{
			_statsReceivedPromise.TrySetResult(stats);
		}

		void SetDataChannel(IDataChannel channel)
		{
			lock (_channelLocker)
			{
				// Only the first channel is kept; any later one is ignored and gets no handlers.
				if (_channel != null)
				{
					return;
				}

				_channel = channel;
				_channel.DataReceived += OnDataChannelDataReceived;
				_channel.StateChanged += OnDataChannelStateChanged;

				// A channel that is already open here resolves the promise directly, because its
				// Open state change may already have passed.
				if (_channel.State == DataChannelState.Open)
				{
					_channelOpenedPromise.TrySetResult(null);
				}
			}
		}

		async Task UpdateIceAddressesAsync()
		{
			_peer.RequestStats();
			// The stats promise completes once, so only the first stats report is used.
			var stats = await _statsReceivedPromise.Task;
			var activePair = stats.ActiveIcePairs.FirstOrDefault();
			// IsRelayUsed is true if any active pair uses a relay, while the addresses come from
			// the first pair only.
			IsRelayUsed = stats.ActiveIcePairs.Any(p => p.IsRelayUsed);

			if (activePair == null)
			{
				throw new InvalidOperationException("No active ICE candidates found");
			}

			// An empty address becomes IPAddress.Any only when a relay is used; otherwise the text
			// goes straight to IPAddress.Parse.
			var localAddress = IsRelayUsed && string.IsNullOrEmpty(activePair.LocalAddress) ? IPAddress.Any : IPAddress.Parse(activePair.LocalAddress);
			var remoteAddress = IsRelayUsed && string.IsNullOrEmpty(activePair.RemoteAddress) ? IPAddress.Any : IPAddress.Parse(activePair.RemoteAddress);
			// The local address is kept only when IPGlobal.IsAddressPrivate accepts it and
			// otherwise becomes IPAddress.Any; the remote address is kept as found.
			LocalAddress = IPGlobal.IsAddressPrivate(localAddress) ? localAddress : IPAddress.Any;
			RemoteAddress = remoteAddress;
		}

		async Task WaitConnectionAsync()
		{
			// Stats are requested only after ICE is connected and the channel is open, so a fault
			// in either earlier step skips the request.
			await _iceConnectedPromise.Task;
			await _channelOpenedPromise.Task;
			await UpdateIceAddressesAsync();
		}

		#endregion
	}
}
