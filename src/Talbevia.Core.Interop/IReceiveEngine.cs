namespace Talbevia.Core.Interop 
{
    /// <summary>
    /// The viewer's engine: it receives on the network entries the viewer asked the host to send
    /// to, decodes and renders in the display window. Member order defines the vtable layout for
    /// this GUID, so new members go at the end only.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("9690A7AA-B0C6-4488-9611-BF91EA38112D")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IReceiveEngine
    {
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddVideoEntry([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] INetworkEntry pVal);

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddAudioEntry([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] INetworkEntry pVal);

        /// <summary>
        /// Write-only; the engine holds the window, so it must stay alive while the engine runs.
        /// </summary>
        [System.Runtime.InteropServices.DispId(0x60020002)]
        IDisplayWindow DisplayWindow { [System.Runtime.InteropServices.DispId(0x60020002)][System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)][param: System.Runtime.InteropServices.In()][param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]set; }
    }
}
