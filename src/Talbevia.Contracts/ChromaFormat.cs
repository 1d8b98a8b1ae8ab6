/*
 * Pixel layouts with display labels; the first four convert to native chroma formats, while
 * YUV422p8Bit has no native mapping and throws there.
 */
using System.ComponentModel.DataAnnotations;

namespace Talbevia.Contracts
{
    public enum ChromaFormat
    {
        [Display(Name = "RGB")]
        ChromaRgba,

        [Display(Name = "420")]
        Chroma420,

        [Display(Name = "422")]
        Chroma422,

        [Display(Name = "444")]
        Chroma444,

        [Display(Name = "YUV 4:2:2 8-bit")]
        YUV422p8Bit
    }
}
