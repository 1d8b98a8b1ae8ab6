using System;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// The window the receive engine renders the host's screen in (the viewer's TerminalWindow):
    /// the engine sizes it to the picture, reads how to scale, and is told of its messages.
    /// </summary>
    [Guid("CE25E7B8-07C2-4935-9692-5D21B012F181")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IDisplayWindow
    {
        IntPtr Handler { get; }

        void SetSize(tagSIZE size);

        void AddCallback(IWindowProcCallback pCallback);

        void RemoveCallback(IWindowProcCallback pCallback);

        void GetScaleMode(out SCALE_MODE mode, out float scale);
    }
}
