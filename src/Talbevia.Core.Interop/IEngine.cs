/*
 * Managed declaration of a native COM engine. An untyped settings object and an error callback are
 * handed over as COM pointers, Start and Stop take no arguments, and GetDashboardXML returns a
 * status report as text.
 */
namespace Talbevia.Core.Interop 
{
    /// <summary>
    /// COM interface; the GUID must match the native IEngine interface, and member
    /// order defines the vtable slots, so members must not be reordered or inserted.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("339B8886-EFC4-49B1-B628-481424CF2F7D")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEngine
    {
        /// <summary>
        /// Marshaled as a raw IUnknown in both directions, so any COM object can be stored here,
        /// and the caller must cast the result to the interface it expects.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(0x60020000)]
        object Settings { [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)][return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]get; [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)][param: System.Runtime.InteropServices.In()][param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)]set; }

        /// <summary>
        /// Set-only, so managed code cannot read the assigned callback back. The object is passed
        /// to native code as a COM interface pointer.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0x60020002)]
        IEngineErrorCallback ErrorCallback { [System.Runtime.InteropServices.DispId(0x60020002)][System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)][param: System.Runtime.InteropServices.In()][param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]set; }

        /// <summary>
        /// These members lack PreserveSig, so a failing HRESULT from native Start, Stop or any
        /// other member is thrown as a managed exception rather than returned as a code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Start();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Stop();

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetDashboardXML();
    }
}
