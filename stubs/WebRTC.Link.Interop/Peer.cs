// Stand-in for the native WebRTC library (WebRTC.Link.Interop): a peer. It meets the other peer through the signaling
// server stand-in, which then relays the frames between their two connections; ICE is "connected" once the server
// has joined them, and the stats give the addresses of this peer's relay connection.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace WebRTC.Link.Interop
{
    public enum PeerIceState
    {
        Connected,
        Failed,
        Closed
    }

    public interface IStats
    {
        IEnumerable<IcePair> ActiveIcePairs { get; }
    }

    public class IcePair
    {
        public string LocalAddress { get; set; }

        public string RemoteAddress { get; set; }

        public bool IsRelayUsed { get; set; }
    }

    public class Peer : IDisposable
    {
        internal const byte OpenFrame = 0;
        internal const byte DataFrame = 1;

        private readonly PeerConfig _config;
        private DataChannel _channel;
        private int _closed;
        private SignalingConnection _connection;

        public Peer(PeerConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// An accepted peer, whose connection the server has already joined to the remote one.
        /// </summary>
        internal Peer(SignalingConnection connection)
        {
            _connection = connection;
        }

        public event Action<IDataChannel> DataChannelReceived;
        public event Action<string> Failed;
        public event Action<PeerIceState> IceStateChanged;
        public event Action<IStats> StatsReceived;

        public void Bind(string id)
        {
            _connection = new SignalingConnection(_config.SignalingConfig.Server);
            _connection.Request("PEER", id);
        }

        public IDataChannel CreateDataChannel(DataChannelConfig config)
        {
            return _channel = new DataChannel(this, config.Label);
        }

        /// <summary>
        /// Returns at once; the outcome comes as IceStateChanged or Failed.
        /// </summary>
        public void Connect(Id id)
        {
            if (_connection == null)
            {
                throw new InvalidOperationException("Peer is not bound");
            }

            // Like the native library, the peer works and calls back on threads of its own, never on the caller's
            // (an event loop, say).
            new Thread(() =>
            {
                try
                {
                    _connection.Request("CONNECT", id.Name, id.Token);
                }
                catch (Exception ex)
                {
                    if (_closed == 0)
                    {
                        Failed?.Invoke(ex.Message);
                    }

                    return;
                }

                Run();
            }) { IsBackground = true }.Start();
        }

        public void RequestStats()
        {
            var pair = new IcePair
            {
                LocalAddress = _connection.LocalEndPoint.Address.ToString(),
                RemoteAddress = _connection.RemoteEndPoint.Address.ToString(),
                IsRelayUsed = true
            };
            StatsReceived?.Invoke(new Stats { ActiveIcePairs = new[] { pair } });
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) == 0)
            {
                _connection?.Dispose();
            }
        }

        public void Dispose()
        {
            Close();
        }

        internal void SendFrame(byte type, byte[] data)
        {
            lock (_connection.Writer)
            {
                _connection.Writer.Write(type);
                _connection.Writer.Write(data.Length);
                _connection.Writer.Write(data);
                _connection.Writer.Flush();
            }
        }

        /// <summary>
        /// Runs the joined connection until either side closes it. The connecting side opens its data channel at
        /// once; the accepting side receives it.
        /// </summary>
        internal void Run()
        {
            _connection.Relay();
            IceStateChanged?.Invoke(PeerIceState.Connected);

            try
            {
                if (_channel != null)
                {
                    SendFrame(OpenFrame, Encoding.UTF8.GetBytes(_channel.Label));
                    _channel.SetState(DataChannelState.Open);
                }

                while (true)
                {
                    var type = _connection.Reader.ReadByte();
                    var data = _connection.Reader.ReadBytes(_connection.Reader.ReadInt32());
                    if (type == OpenFrame)
                    {
                        _channel = new DataChannel(this, Encoding.UTF8.GetString(data));
                        _channel.SetState(DataChannelState.Open);
                        DataChannelReceived?.Invoke(_channel);
                    }
                    else
                    {
                        _channel?.OnData(data);
                    }
                }
            }
            catch
            {
                // The relay ended: this peer or the remote one closed.
            }

            Close();
            _channel?.SetState(DataChannelState.Closed);
            IceStateChanged?.Invoke(PeerIceState.Closed);
        }

        private class Stats : IStats
        {
            public IEnumerable<IcePair> ActiveIcePairs { get; set; }
        }
    }
}
