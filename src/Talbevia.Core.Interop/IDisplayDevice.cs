using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// Extends IDevice. The inherited members come first in the vtable, so they are declared
    /// again here: a COM interface gets no slots from the interface it derives from.
    /// </summary>
    [Guid("254B3B2F-85F6-47A7-96BE-1A6C95CC3062")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IDisplayDevice : IDevice
    {
        [DispId(1610678272)]
        new string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(1610678273)]
        new ulong ID
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// The property order must follow the native interface layout.
        /// </summary>
        [DispId(1610743810)]
        bool IsPrimary
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(1610743812)]
        uint OrdinalNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }
    }
}
