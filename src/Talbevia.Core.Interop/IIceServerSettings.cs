using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// A STUN or TURN server for the engine's WebRTC peers: built by Core.CreateIceServerSettings.
    /// </summary>
    [Guid("079EFEF0-16CD-4DB4-BCED-7E398E8B59EA")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IIceServerSettings
    {
        /// <summary>
        /// Members map to vtable slots after IUnknown in declaration order, getter before setter.
        /// Reordering or inserting a member here calls the wrong native method. All three strings
        /// cross as BSTR.
        /// </summary>
        string Url { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] set; }

        string Username { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] set; }

        string Password { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] set; }
    }
}
