using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// A list of engine objects, such as the ICE servers of IWebRtcSettings: built by Core.CreateCollection.
    /// </summary>
    [Guid("D49BA28F-9BAF-4D8D-B9A9-7633C68E5246")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IObjectCollection
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void AddItem([In, MarshalAs(UnmanagedType.IUnknown)] object item);
    }
}
