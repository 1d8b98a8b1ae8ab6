// Stand-in for the native WebRTC library (WebRTC.Link.Interop): the factory of peers, accepters and id managers,
// and the id manager, which asks the signaling server stand-in to register, check and resolve ids.
namespace WebRTC.Link.Interop
{
    public interface ISignalingIdManager
    {
        void Check(Id id);

        Id Register(Id id);

        Id Resolve(Id id);
    }

    public class Factory
    {
        public Factory(FactoryDependencies dependencies)
        {
        }

        public Peer CreatePeer(PeerConfig config)
        {
            return new Peer(config);
        }

        public PeerAccepter CreatePeerAccepter(PeerAccepterConfig config)
        {
            return new PeerAccepter(config);
        }

        public ISignalingIdManager CreateIdManager(SignalingIdManagerConfig config)
        {
            return new SignalingIdManager(config.Server);
        }

        private class SignalingIdManager : ISignalingIdManager
        {
            private readonly SignalingServer _server;

            public SignalingIdManager(SignalingServer server)
            {
                _server = server;
            }

            public void Check(Id id)
            {
                Request("CHECK", id);
            }

            public Id Register(Id id)
            {
                return Request("REGISTER", id);
            }

            public Id Resolve(Id id)
            {
                return Request("RESOLVE", id);
            }

            private Id Request(string request, Id id)
            {
                using (var connection = new SignalingConnection(_server))
                {
                    var reply = connection.Request(request, id.Name, id.Token);
                    return new Id(reply[1], reply[2]);
                }
            }
        }
    }
}
