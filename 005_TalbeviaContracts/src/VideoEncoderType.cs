using System.ComponentModel.DataAnnotations;

namespace Talbevia.Contracts
{
    /// <summary>
    /// Ordinals are not the native values; ToNative maps each member by name.
    /// </summary>
    public enum VideoEncoderType
    {
        [Display(Name = "Daniel2")]
        Daniel2,

        [Display(Name = "Daniel2 Adaptive")]
        Daniel2Adaptive,

        [Display(Name = "HEVC / H.265")]
        HEVC,

        [Display(Name = "AVC / H.264")]
        H264,

        [Display(Name = "AV1")]
        AV1,

        [Display(Name = "VP8")]
        VP8, 
        
        [Display(Name = "VP9")]
        VP9,
        
        [Display(Name = "Auto")]
        Auto
    }
}
