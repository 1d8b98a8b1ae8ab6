// Stand-in for the native engine's interop layer (Talbevia.Interop): the grab engine. It grabs and
// sends nothing; it keeps the settings, display and network entries it is given, and its dashboard
// and its text report them.
using System.Collections.Generic;
using System.Linq;
using Talbevia.Core.Interop;

namespace Talbevia.Interop
{
    public static partial class Core
    {
        public static IGrabEngine CreateGrabEngine()
        {
            return new GrabEngine();
        }

        private class GrabEngine : IEngine, IGrabEngine
        {
            private readonly List<INetworkEntry> _videoEntries = new List<INetworkEntry>();
            private readonly List<INetworkEntry> _audioEntries = new List<INetworkEntry>();
            private bool _active;
            private bool _started;

            public object Settings { get; set; }

            public IEngineErrorCallback ErrorCallback { private get; set; }

            public ulong DisplayDeviceID { get; set; }

            public void Start() => _started = true;

            public void Stop() => _started = false;

            public void SetActive(bool val) => _active = val;

            public void AddVideoEntry(INetworkEntry pVal) => _videoEntries.Add(pVal);

            public void RemoveVideoEntry(INetworkEntry pVal) => _videoEntries.Remove(pVal);

            public void AddAudioEntry(INetworkEntry pVal) => _audioEntries.Add(pVal);

            public void RemoveAudioEntry(INetworkEntry pVal) => _audioEntries.Remove(pVal);

            public string GetDashboardXML()
            {
                return "<groups><group name='Grab'>"
                       + $"<dec name='Video entries' val='{_videoEntries.Count}'/><dec name='Audio entries' val='{_audioEntries.Count}'/>"
                       + $"<str name='State'>{(_started ? _active ? "Active" : "Idle" : "Stopped")}</str></group></groups>";
            }

            public override string ToString()
            {
                return $"display {DisplayDeviceID}, video [{string.Join(", ", _videoEntries)}], audio [{string.Join(", ", _audioEntries)}]";
            }
        }
    }
}
