/*
 * Channel configuration for WebRtcChannel that keeps the signaling settings option in its own
 * property and passes every other option to DefaultChannelConfiguration. Setting and getting go
 * through the same option check, so the value stored by SetOption is the one InitPeerConfig later
 * reads through GetOption.
 */
using Talbevia.Contracts;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking.WebRtc
{
    internal class WebRtcChannelConfiguration : DefaultChannelConfiguration
    {
        public WebRtcChannelConfiguration(IChannel channel)
            : base(channel)
        {
        }

        public WebRtcChannelConfiguration(IChannel channel, IRecvByteBufAllocator allocator)
            : base(channel, allocator)
        {
        }

        public WebRtcSignalingSettings SignalingSettings { get; private set; }

        public override bool SetOption<T>(ChannelOption<T> option, T value)
        {
            // Validation runs for every option, including the signaling settings handled here.
            Validate(option, value);

            if (WebRtcChannelOptions.SignalingSettings.Equals(option))
            {
                // The cast goes through object because T is generic; T is WebRtcSignalingSettings
                // whenever this branch is taken.
                SignalingSettings = (WebRtcSignalingSettings)(object)value;
                return true;
            }

            return base.SetOption(option, value);
        }

        public override T GetOption<T>(ChannelOption<T> option)
        {
            if (option.Equals(WebRtcChannelOptions.SignalingSettings))
            {
                return (T)(object)SignalingSettings;
            }

            return base.GetOption(option);
        }
    }
}
