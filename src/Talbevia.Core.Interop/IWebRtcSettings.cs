using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// The engine's WebRTC settings: built by Core.CreateWebRtcSettings.
    /// </summary>
    [Guid("1651468A-1F7A-44B4-97B8-E2EA0B78FA04")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IWebRtcSettings
    {
        /// <summary>
        /// Each getter and setter pair takes consecutive vtable slots in declaration order.
        /// SignalingServer's pair precedes IceServers', so moving either shifts every later slot.
        /// Both pass COM interface pointers.
        /// </summary>
        ISignalingServerSettings SignalingServer { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] get; [param: In, MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] set; }

        IObjectCollection IceServers { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] get; [param: In, MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall)] set; }
    }
}
