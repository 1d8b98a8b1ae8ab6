/*
 * COM import of the native device interface, exposing the device name, marshalled from a BSTR, and
 * a 64-bit ID as read-only properties.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    [Guid("3B5A31A1-FE03-46B2-B9BB-FF013B73CB5A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IDevice
    {
        /// <summary>
        /// Declaration order sets the vtable slots, so Name must stay before ID.
        /// </summary>
        [DispId(1610678272)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(1610678273)]
        ulong ID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}
