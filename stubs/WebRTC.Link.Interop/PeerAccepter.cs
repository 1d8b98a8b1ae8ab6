// Stand-in for the native WebRTC library (WebRTC.Link.Interop): the accepting side. It binds its id at the signaling
// server stand-in and, for each peer that connects to that id, opens a connection that the server joins to the
// peer's, and hands over a Peer on it.
using System;
using System.Threading;

namespace WebRTC.Link.Interop
{
    public class PeerAccepter
    {
        private readonly PeerAccepterConfig _config;
        private volatile bool _closed;
        private SignalingConnection _connection;

        public PeerAccepter(PeerAccepterConfig config)
        {
            _config = config;
        }

        public event Action<string> Failed;
        public event Action<Peer> PeerAccepted;

        public Id LocalId { get; private set; }

        public void Bind(Id id)
        {
            _connection = new SignalingConnection(_config.SignalingConfig.Server);
            var reply = _connection.Request("BIND", id.Name, id.Token);
            LocalId = new Id(reply[1], reply[2]);
            _connection.Relay();

            // Like the native library, the accepter works and calls back on threads of its own.
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Close()
        {
            _closed = true;
            _connection?.Dispose();
        }

        private void Listen()
        {
            try
            {
                while (true)
                {
                    // "INCOMING", session: a peer is connecting to this id.
                    var session = _connection.Receive()[1];
                    new Thread(() => Accept(session)) { IsBackground = true }.Start();
                }
            }
            catch (Exception ex)
            {
                if (!_closed)
                {
                    Failed?.Invoke("Signaling connection lost: " + ex.Message);
                }
            }
        }

        private void Accept(string session)
        {
            SignalingConnection connection = null;
            try
            {
                connection = new SignalingConnection(_config.SignalingConfig.Server);
                connection.Request("JOIN", session);
            }
            catch (Exception ex)
            {
                connection?.Dispose();
                Failed?.Invoke(ex.Message);
                return;
            }

            var peer = new Peer(connection);

            // The peer runs only once the accepted handlers are attached, so they see every event.
            PeerAccepted?.Invoke(peer);
            peer.Run();
        }
    }
}
