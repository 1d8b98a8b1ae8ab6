/*
 * Audio encoder choices with display labels; None is labelled PCM, and only AAC and MPEG2 convert
 * to a native encoder.
 */
using System.ComponentModel.DataAnnotations;

namespace Talbevia.Contracts
{
    public enum AudioEncoderType
    {
        [Display(Name = "PCM")]
        None,

        [Display(Name = "AAC")]
        AAC,

        [Display(Name = "MPEG2")]
        MPEG2,

        [Display(Name = "Desktop Audio Direct")]
        DesktopAudioDirect
    }
}
