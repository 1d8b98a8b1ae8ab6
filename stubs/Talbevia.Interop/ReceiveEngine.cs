// Stand-in for the native engine's interop layer (Talbevia.Interop): the receive engine. It
// receives, decodes and renders nothing; it keeps the settings, window and network entries it is
// given, and its dashboard reports them.
using System.Collections.Generic;
using Talbevia.Core.Interop;

namespace Talbevia.Interop
{
    public static partial class Core
    {
        public static IReceiveEngine CreateReceiveEngine()
        {
            return new ReceiveEngine();
        }

        private class ReceiveEngine : IEngine, IReceiveEngine
        {
            private readonly List<INetworkEntry> _videoEntries = new List<INetworkEntry>();
            private readonly List<INetworkEntry> _audioEntries = new List<INetworkEntry>();
            private IDisplayWindow _window;
            private bool _started;

            public object Settings { get; set; }

            public IEngineErrorCallback ErrorCallback { private get; set; }

            public IDisplayWindow DisplayWindow { set => _window = value; }

            public void Start() => _started = true;

            public void Stop() => _started = false;

            public void AddVideoEntry(INetworkEntry pVal) => _videoEntries.Add(pVal);

            public void AddAudioEntry(INetworkEntry pVal) => _audioEntries.Add(pVal);

            public string GetDashboardXML()
            {
                return "<groups><group name='Receive'>"
                       + $"<str name='Video'>{string.Join(", ", _videoEntries)}</str><str name='Audio'>{string.Join(", ", _audioEntries)}</str>"
                       + $"<str name='Window'>{(_window == null ? "None" : "Set")}</str>"
                       + $"<str name='State'>{(_started ? "Started" : "Stopped")}</str></group></groups>";
            }
        }
    }
}
