/*
 * Copies endpoints and converts between WebRtcEndPoint and the interop Id type used by the WebRTC
 * library.
 */
using System;
using System.Net;
using Talbevia.Common.Extensions;
using Talbevia.Contracts;
using WebRTC.Link.Interop;

namespace Talbevia.Networking.Extensions
{
	public static class EndPointExtensions
	{
		public static IPEndPoint Clone(this IPEndPoint endPoint)
		{
			// Parsing the address text builds a new IPAddress, so the copy shares no address
			// instance with the source.
			return endPoint == null ? null : new IPEndPoint(IPAddress.Parse(endPoint.Address.ToString()), endPoint.Port);
		}

		public static EndPoint Clone(this EndPoint endPoint)
		{
			if (endPoint == null)
			{
				return null;
			}

			if (endPoint is IPEndPoint ipEndpoint)
			{
				return ipEndpoint.Clone();
			}

			if (endPoint is WebRtcEndPoint webRtcEndPoint)
			{
				return webRtcEndPoint.Clone<WebRtcEndPoint>();
			}

			// Any endpoint type other than IPEndPoint or WebRtcEndPoint throws, with the parameter
			// name as the message.
			throw new NotSupportedException(nameof(endPoint));
		}

		#region Talbevia.Contracts.WebRtcEndPoint

		#region Static

		internal static WebRtcEndPoint ToEndPoint(this Id id)
		{
			if (id == null)
			{
				throw new ArgumentNullException(nameof(id));
			}

			// Id.Name becomes the endpoint id, and the token carries over unchanged; ToId below
			// maps the same two values back.
			return new WebRtcEndPoint(id.Name, id.Token);
		}

		#endregion

		#region Instance

		internal static Id ToId(this WebRtcEndPoint endPoint)
		{
			if (endPoint == null)
			{
				throw new ArgumentNullException(nameof(endPoint));
			}

			return new Id(endPoint.Id, endPoint.Token);
		}

		#endregion

		#endregion
	}
}
