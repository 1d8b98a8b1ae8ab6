// Stand-in for the native engine's interop layer (Talbevia.Interop): the WebRTC settings objects. Like the engine's
// other objects here, they keep what they are given.
using System.Collections.Generic;
using Talbevia.Core.Interop;

namespace Talbevia.Interop
{
    public static partial class Core
    {
        public static ISignalingServerSettings CreateSignalingServerSettings()
        {
            return new ServerSettings();
        }

        public static IIceServerSettings CreateIceServerSettings()
        {
            return new ServerSettings();
        }

        public static IWebRtcSettings CreateWebRtcSettings()
        {
            return new WebRtcSettings();
        }

        public static IObjectCollection CreateCollection()
        {
            return new Collection();
        }

        private class ServerSettings : ISignalingServerSettings, IIceServerSettings
        {
            public string Url { get; set; }
            public string Username { get; set; }
            public string Password { get; set; }
        }

        private class WebRtcSettings : IWebRtcSettings
        {
            public ISignalingServerSettings SignalingServer { get; set; }
            public IObjectCollection IceServers { get; set; }
        }

        private class Collection : List<object>, IObjectCollection
        {
            public void AddItem(object item) => Add(item);
        }
    }
}
