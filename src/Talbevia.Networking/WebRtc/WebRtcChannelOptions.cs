/*
 * Declares the channel option key under which WebRtcClient passes signaling settings to each
 * WebRtcChannel.
 */
using Talbevia.Contracts;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking.WebRtc
{
    public class WebRtcChannelOptions
    {
        public static readonly ChannelOption<WebRtcSignalingSettings> SignalingSettings = ChannelOption.ValueOf<WebRtcSignalingSettings>("SIGNALING_SETTINGS");
    }
}
