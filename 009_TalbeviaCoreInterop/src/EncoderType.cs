using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    #region AudioEncoderType.cs

    /// <summary>
    /// The numeric values must match the native definition exactly.
    /// </summary>
    public enum AUDIO_ENCODER_TYPE
    {
        AET_AAC = 0,
        AET_MPEG2 = 1
    }
    #endregion

    #region DstProt.cs
    /// <summary>
    /// DP_RTC has no IPMediaProtocol counterpart and is used only for WebRTC entries.
    /// </summary>
    public enum DST_PROT
    {
        DP_UDP = 0,
        DP_SRT = 1,
        DP_RTC = 2,
        DP_SRTLL = 3,
        DP_TCP = 4
}
    #endregion

    #region IEndPoint.cs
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
    #endregion
}
