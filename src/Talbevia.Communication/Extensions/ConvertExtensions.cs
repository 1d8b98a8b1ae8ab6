/*
 * Converts WebRTC endpoints and signaling settings into native interop objects made by
 * Interop.Core factories, and converts a native endpoint back. Each method rejects a null input
 * with ArgumentNullException and copies fields one by one. The full settings conversion builds the
 * signaling server object and a native collection with one converted entry per ICE server.
 */
using System;
using System.Linq;
using Talbevia.Contracts;
using Talbevia.Core.Interop;

namespace Talbevia.Communication.Extensions
{
    public static class ConvertExtensions
    {
        public static IEndPoint ToNative(this WebRtcEndPoint endPoint)
        {
            if (endPoint == null)
            {
                throw new ArgumentNullException(nameof(endPoint));
            }

            var interopPoint = Interop.Core.CreateEndPoint();
            // The endpoint's Id becomes the native Address, and ToWebRtcEndPoint turns that
            // Address back into the Id.
            interopPoint.Address = endPoint.Id;

            return interopPoint;
        }

        public static ISignalingServerSettings ToNative(this WebRtcSignalingSettings.SignalingServerSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            var interopSettings = Interop.Core.CreateSignalingServerSettings();
            interopSettings.Url = settings.Url;
            interopSettings.Username = settings.Username;
            interopSettings.Password = settings.Password;

            return interopSettings;
        }

        public static IIceServerSettings ToNative(this WebRtcSignalingSettings.IceServerSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            var interopSettings = Interop.Core.CreateIceServerSettings();
            // Only the first URL is carried into the single native Url; an empty Urls makes First
            // throw InvalidOperationException.
            interopSettings.Url = settings.Urls.First();
            interopSettings.Username = settings.Username;
            interopSettings.Password = settings.Password;

            return interopSettings;
        }

        public static IWebRtcSettings ToNative(this WebRtcSignalingSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (settings.IceServers == null)
            {
                throw new ArgumentNullException(nameof(settings.IceServers));
            }

            var interopSettings = Interop.Core.CreateWebRtcSettings();
            // A null SignalingServer throws ArgumentNullException from the ToNative overload
            // called here.
            interopSettings.SignalingServer = settings.SignalingServer.ToNative();
            interopSettings.IceServers = Interop.Core.CreateCollection();

            if (settings.IceServers != null)
            {
                foreach (var item in settings.IceServers)
                {
                    interopSettings.IceServers.AddItem(item.ToNative());
                }
            }

            return interopSettings;
        }

        public static WebRtcEndPoint ToWebRtcEndPoint(this IEndPoint endPoint)
        {
            if (endPoint == null)
            {
                throw new ArgumentNullException(nameof(endPoint));
            }

            return new WebRtcEndPoint(endPoint.Address);
        }
    }
}
