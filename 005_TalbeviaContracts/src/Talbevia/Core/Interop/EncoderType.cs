using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Talbevia.Core.Interop
{
    #region AudioEncoderType.cs

    /// <summary>
    /// TypeIdentifier ties this enum to the native library's type, so the numeric values must match
    /// the native definition exactly.
    /// </summary>
    [TypeIdentifier("AE9B3C77-7D35-4ABD-8DAB-68179D86378D", "Talbevia.Core.Interop.AUDIO_ENCODER_TYPE")]
    public enum AUDIO_ENCODER_TYPE
    {
        AET_AAC = 0,
        AET_MPEG2 = 1
    }
    #endregion

    #region AudioGrabberType.cs
    /// <summary>
    /// Only NONE and WASAPI exist natively, which is why managed Auto collapses to WASAPI.
    /// </summary>
    [TypeIdentifier("AE9B3C77-7D35-4ABD-8DAB-68179D86378D", "Talbevia.Core.Interop.AUDIO_GRABBER_TYPE")]
    public enum AUDIO_GRABBER_TYPE
    {
        AGT_NONE = 0,
        AGT_WASAPI = 1,
    }
    #endregion

    #region ChromaFormat.cs
    [TypeIdentifier("AE9B3C77-7D35-4ABD-8DAB-68179D86378D", "Talbevia.Core.Interop.CHROMA_FORMAT")]
    public enum CHROMA_FORMAT
    {
        CF_RGBA = 0,
        CF_420 = 1,
        CF_422 = 2,
        CF_444 = 3
    }
    #endregion

    #region DstProt.cs
    /// <summary>
    /// DP_RTC has no IPMediaProtocol counterpart and is used only for WebRTC entries.
    /// </summary>
    [TypeIdentifier("AE9B3C77-7D35-4ABD-8DAB-68179D86378D", "Talbevia.Core.Interop.DST_PROT")]
    public enum DST_PROT
    {
        DP_UDP = 0,
        DP_SRT = 1,
        DP_RTC = 2,
        DP_SRTLL = 3,
        DP_TCP = 4
}
    #endregion

    #region EncoderType.cs
    /// <summary>
    /// Native numbering; changing any value breaks interop with the engine.
    /// </summary>
    [TypeIdentifier("AE9B3C77-7D35-4ABD-8DAB-68179D86378D", "Talbevia.Core.Interop.ENCODER_TYPE")]
    public enum ENCODER_TYPE
    {
        ET_D2 = 0,
        ET_H264 = 1,
        ET_HEVC = 2,
        ET_D2_ADAPTIVE = 3,
        ET_AV1 = 4,
        ET_VP8 = 5,
        ET_VP9 = 6,
        ET_AUTO = 7
    }

    #endregion

    #region VideoGrabberType.cs
    /// <summary>
    /// VGT_NVFBC exists natively but ScreenGrabberType has no member that maps to it.
    /// </summary>
    [TypeIdentifier("AE9B3C77-7D35-4ABD-8DAB-68179D86378D", "Talbevia.Core.Interop.VIDEO_GRABBER_TYPE")]
    public enum VIDEO_GRABBER_TYPE
    {
        VGT_AUTO = 0,
        VGT_NVFBC = 1,
        VGT_D3D = 2,
        VGT_GDI = 3
    }
    #endregion
    #region IEndPoint.cs
    /// <summary>
    /// COM interface with a fixed IID; member order and signatures must match the native vtable.
    /// </summary>
    [Guid("52992A73-8A8A-46DB-A1B7-63AD0FBC454C"), ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IEndPoint
    {
        // Properties
        [DispId(1610678272)]
        string Address { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall)] set; }
    }
    #endregion

    #region Rational.cs
    /// <summary>
    /// Pack 4 with a signed numerator and an unsigned denominator must match the native struct; a
    /// negative Denom passed in would wrap to a large unsigned value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    [TypeIdentifier("AE9B3C77-7D35-4ABD-8DAB-68179D86378D", "Talbevia.Core.Interop.RATIONAL")]
    public struct RATIONAL
    {
        // Fields
        public int num;
        public uint denom;
    }


    #endregion
}
