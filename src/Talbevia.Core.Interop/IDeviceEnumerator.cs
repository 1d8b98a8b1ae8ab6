/*
 * Declares a COM interface for enumerating devices: a caller reads the count with GetDeviceCount,
 * then fetches each device by index through GetDevice.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    [Guid("1308BF14-F53C-4593-B5DA-D55246CADB0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IDeviceEnumerator
    {
        /// <summary>
        /// Vtable order matters: GetDeviceCount comes before GetDevice.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        uint GetDeviceCount();

        /// <summary>
        /// The result comes back as a COM interface pointer and is exposed as IDevice.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IDevice GetDevice([In] uint n);
    }
}
