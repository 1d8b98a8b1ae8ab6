// Stand-in for the native WebRTC library (WebRTC.Link.Interop): the settings of peers, accepters and id managers.
// Only the signaling server's Url and Timeout are used: the stand-in has no audio devices and needs no ICE servers,
// because its peers meet through the signaling server stand-in on this machine.
using System.Collections.Generic;

namespace WebRTC.Link.Interop
{
    public class FactoryDependencies
    {
    }

    public class PeerFactoryConfig
    {
        public bool EnableDefaultAudioDeviceModule { get; set; }
    }

    public class SignalingServer
    {
        /// <summary>
        /// ws://host:port (or http://) of the signaling server; only host and port are used.
        /// </summary>
        public string Url { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Milliseconds to wait for the server; 0 waits without limit.
        /// </summary>
        public uint Timeout { get; set; }

        public bool UseSameWsUrl { get; set; }
    }

    public class IceServer
    {
        public List<string> Urls { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }

    public class SignalingChannelConfig
    {
        public SignalingServer Server { get; set; }
    }

    public class SignalingIdManagerConfig
    {
        public SignalingServer Server { get; set; }
    }

    public class PeerConfig
    {
        public bool UseCommonFactory { get; set; }

        public PeerFactoryConfig PeerFactoryConfig { get; set; }

        public SignalingChannelConfig SignalingConfig { get; set; }

        public List<IceServer> IceServers { get; set; }
    }

    public class PeerAccepterConfig : PeerConfig
    {
    }
}
