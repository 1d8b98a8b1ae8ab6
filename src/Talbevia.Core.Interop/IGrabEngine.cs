/*
 * Declares a COM grab interface with separate add and remove methods for video and audio network
 * entries, a SetActive flag and a 64-bit display identifier. RATIONAL is a fixed-layout pair of
 * numerator and denominator fields for native calls.
 */
namespace Talbevia.Core.Interop 
{
    /// <summary>
    /// Sequential layout with Pack = 4 puts num at offset 0 and denom at offset 4, 8 bytes in all.
    /// This matches a native struct of a signed and an unsigned 32-bit field.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4)]
    public struct RATIONAL
    {
        public int num;
        public uint denom;
    }

    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8E60390A-95AC-498E-AF17-2944EDBC93A5")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IGrabEngine
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddVideoEntry([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] INetworkEntry pVal);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoveVideoEntry([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] INetworkEntry pVal);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddAudioEntry([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] INetworkEntry pVal);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoveAudioEntry([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] INetworkEntry pVal);

        /// <summary>
        /// In a COM interface a bool parameter marshals by default as a 2-byte VARIANT_BOOL, where
        /// true is -1, not as a 4-byte Win32 BOOL.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetActive(bool val);

        /// <summary>
        /// This 64-bit unsigned value is read and written through the vtable. The DispId matters
        /// only to IDispatch callers, which this IUnknown-only interface does not serve.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0x60020005)]
        ulong DisplayDeviceID { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]get; [System.Runtime.InteropServices.DispId(0x60020005)][System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)][param: System.Runtime.InteropServices.In()]set; }
    }
}
