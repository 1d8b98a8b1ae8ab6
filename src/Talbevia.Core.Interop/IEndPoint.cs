using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    /// <summary>
    /// COM interface with a fixed IID; member order and signatures must match the native vtable.
    /// </summary>
    [Guid("52992A73-8A8A-46DB-A1B7-63AD0FBC454C"), ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEndPoint
    {
        // Properties
        [DispId(1610678272)]
        string Address { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] set; }
    }
}
