using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// An accelerator device. It adds nothing to IDevice that the managed side reads; the
    /// enumerator only tests for it.
    /// </summary>
    [Guid("A7C2E3D4-1F5B-4B8E-9D2A-6E0F4C3B2A19")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IAccDevice : IDevice
    {
    }
}
