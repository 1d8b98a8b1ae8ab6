using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// A graphics adapter. It adds nothing to IDevice that the managed side reads; the enumerator
    /// only tests for it.
    /// </summary>
    [Guid("5D8E7F60-2B3C-4A1D-8E9F-0A1B2C3D4E5F")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IGraphicDevice : IDevice
    {
    }
}
