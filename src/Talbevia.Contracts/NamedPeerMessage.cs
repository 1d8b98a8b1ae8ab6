using System;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Names both ends of a peer message; neither name may be null or empty.
    /// </summary>
    [Serializable]
    public class NamedPeerMessage
    {
        public NamedPeerMessage(string localPeerName, string remotePeerName)
        {
            if (string.IsNullOrEmpty(localPeerName))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(localPeerName));
            }

            if (string.IsNullOrEmpty(remotePeerName))
            {
                throw new ArgumentException("Value cannot be null or empty.", nameof(remotePeerName));
            }

            LocalPeerName = localPeerName;
            RemotePeerName = remotePeerName;
        }

        public string LocalPeerName { get; }

        public string RemotePeerName { get; }
    }
}
