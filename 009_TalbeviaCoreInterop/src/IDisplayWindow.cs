using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// The window the receive engine renders the host's screen in (the viewer's TerminalWindow).
    /// The managed side only hands it to the engine.
    /// </summary>
    [Guid("CE25E7B8-07C2-4935-9692-5D21B012F181")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IDisplayWindow
    {
    }
}
