using System;
using Talbevia.Common.Extensions;
using Talbevia.Contracts;

namespace Talbevia.Networking.WebRtc
{
	public class WebRtcSettings : NetworkNodeSettingsBase
	{
		public WebRtcSettings()
		{
		}

		protected WebRtcSettings(WebRtcSettings settings) : base(settings)
		{
			if (settings == null)
			{
				throw new ArgumentNullException(nameof(settings));
			}

			// A deep copy, so changing a clone's signaling settings leaves the source unchanged; a
			// null source value gives a null copy.
			SignalingSettings = settings.SignalingSettings.Clone<WebRtcSignalingSettings>();
        }

        public WebRtcSignalingSettings SignalingSettings { get; set; }

		public override object Clone()
		{
			return new WebRtcSettings(this);
		}
    }
}
