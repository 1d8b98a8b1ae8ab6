using System;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// Told of each message the display window receives (the engine passes input on to the host).
    /// </summary>
    [Guid("5E0B7C61-2B7E-4E3B-9A55-7B0F7C1D2E41")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IWindowProcCallback
    {
        void OnWndProc(IntPtr hWnd, uint msg, ulong wParam, long lParam);
    }

    public enum SCALE_MODE
    {
        SM_UNIFORM = 0,
        SM_ORIGINAL = 1
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagSIZE
    {
        public int cx;
        public int cy;
    }
}
