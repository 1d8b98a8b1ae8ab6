/*
 * Lists the video encoder choices with display labels for user lists; CoreExtensions.ToNative
 * converts only the first eight members, Daniel2 through Auto, to the native encoder enum.
 */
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
        
        /// <summary>
        /// Auto maps to ET_AUTO and is the last member that ToNative converts.
        /// </summary>
        [Display(Name = "Auto")]
        Auto,

        /// <summary>
        /// X264 and every member after it fall to the default arm of ToNative, which throws
        /// ArgumentOutOfRangeException if one is converted.
        /// </summary>
        [Display(Name = "x264")]
        X264,

        [Display(Name = "Intel H.264")]
        INTELH264,

        [Display(Name = "CUDA H.264")]
        CUDAH264,

        [Display(Name = "Intel H.265")]
        INTELH265,

        [Display(Name = "CUDA H.265")]
        CUDAH265,

        [Display(Name = "WebRTC VP8")]
        WebRTCVP8,

        [Display(Name = "WebRTC H.264")]
        WebRTCH264,

        [Display(Name = "WebRTC VP9")]
        WebRTCVP9,

        /// <summary>
        /// This shares its name with a ScreenGrabberType member but is a separate value of this
        /// enum.
        /// </summary>
        [Display(Name = "Desktop Duplication")]
        DesktopDuplication,

        [Display(Name = "Bitmap")]
        Bitmap,

        [Display(Name = "Graphics Interface")]
        GraphicsInterface
    }
}
