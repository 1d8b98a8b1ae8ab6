using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// A media destination as the engine takes it: built by Core.CreateNetworkEntry and handed
    /// to IGrabEngine, which only passes it back to the engine.
    /// </summary>
    [Guid("6A1B1A55-4E9E-4C43-9F0C-3C1D0B8E2A71")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface INetworkEntry
    {
    }
}
