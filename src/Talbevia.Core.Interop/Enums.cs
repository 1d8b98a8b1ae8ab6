/*
 * Integer enumerations shared with native code across the COM boundary, with ERROR_TYPE as the
 * severity argument of IEngineErrorCallback.OnError. Each member has an explicit value, so adding
 * or reordering members leaves the existing numbers unchanged.
 */
namespace Talbevia.Core.Interop 
{
    public enum ENCODER_TYPE
    {
        ET_D2 = 0,
        ET_H264 = 1,
        ET_HEVC = 2,
        ET_D2_ADAPTIVE = 3,
        ET_AV1 = 4,
        ET_VP8 = 5,
        ET_VP9 = 6,
        ET_AUTO = 7,
    }
    
    /// <summary>
    /// Marshaled as a 32-bit integer, the default size of a C# enum, so a native severity outside 0
    /// to 2 still arrives, as an unnamed ERROR_TYPE value.
    /// </summary>
    public enum ERROR_TYPE
    {
        ET_WARNING = 0,
        ET_RECOVERABLE = 1,
        ET_CRITICAL = 2,
    }
    
    public enum CHROMA_FORMAT
    {
        CF_RGBA = 0,
        CF_420 = 1,
        CF_422 = 2,
        CF_444 = 3
    }

    public enum AUDIO_GRABBER_TYPE
    {
        AGT_NONE = 0,
        AGT_WASAPI = 1,
    }

    public enum VIDEO_GRABBER_TYPE
    {
        VGT_AUTO = 0,
        VGT_NVFBC = 1,
        VGT_D3D = 2,
        VGT_GDI = 3
    }

    public enum PIPELINE_TYPE
    {
        PT_NATIVE = 0,
        PT_WEBRTC = 1
    }

    /// <summary>
    /// The numeric values must match the native definition exactly.
    /// </summary>
    public enum AUDIO_ENCODER_TYPE
    {
        AET_AAC = 0,
        AET_MPEG2 = 1
    }

    public enum DST_PROT
    {
        DP_UDP = 0,
        DP_SRT = 1,
        DP_RTC = 2,
        DP_SRTLL = 3,
        DP_TCP = 4
    }
}
