/*
 * An object implementing this interface is assigned to IEngine.ErrorCallback, and OnError receives
 * a message and an ERROR_TYPE severity from its caller.
 */
namespace Talbevia.Core.Interop 
{
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("EAFFFC42-549D-4A16-BBA1-60B7D86E68E4")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEngineErrorCallback
    {
        /// <summary>
        /// The message arrives as a BSTR, which the marshaler copies into a managed string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void OnError([System.Runtime.InteropServices.In()][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string message, [System.Runtime.InteropServices.In()] ERROR_TYPE type);
    }
    
}
