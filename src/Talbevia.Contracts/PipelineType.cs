/*
 * Pipeline kinds with display labels NATIVE and WEB RTC.
 */
using System.ComponentModel.DataAnnotations;

namespace Talbevia.Contracts
{
    public enum PipelineType
    {
        [Display(Name = "NATIVE")]
        Native,

        [Display(Name = "WEB RTC")]
        WebRTC
    }
}
