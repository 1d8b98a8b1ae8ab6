/*
 * Handshake request carrying a private IP end point, paired through the Requestable attribute with
 * its nested Response type, which returns the same private end point plus a public one. Both
 * constructors reject null end points; the property setters do not. ToString on either type
 * prefixes the text with GetTypeName, so a reply prints as "ResolveAddressRequest+Response:
 * <private> => <public>".
 */
using System;
using System.Net;
using Talbevia.Contracts.Attributes;
using Talbevia.Contracts.Extensions;

namespace Talbevia.Contracts.Handshake
{
    [Serializable]
    [Requestable(typeof(Response))]
    public class ResolveAddressRequest
    {
        public IPEndPoint PrivateEndPoint { get; set; }

        public ResolveAddressRequest(IPEndPoint privateEndPoint)
        {
            if (privateEndPoint == null) throw new ArgumentNullException(nameof(privateEndPoint));

            PrivateEndPoint = privateEndPoint;
        }

        #region Request Response
        [Serializable]
        public class Response
        {
            public IPEndPoint PrivateEndPoint { get; set; }
            public IPEndPoint PublicEndPoint { get; set; }

            public Response(IPEndPoint privateEndPoint, IPEndPoint publicEndPoint)
            {
                if (privateEndPoint == null) throw new ArgumentNullException(nameof(privateEndPoint));
                if (publicEndPoint == null) throw new ArgumentNullException(nameof(publicEndPoint));

                PrivateEndPoint = privateEndPoint;
                PublicEndPoint = publicEndPoint;
            }

            public override string ToString()
            {
                return $"{GetType().GetTypeName()}: {PrivateEndPoint} => {PublicEndPoint}";
            }
        }

        #endregion Request Response

        public override string ToString()
        {
            return $"{GetType().GetTypeName()}: {PrivateEndPoint}";
        }
    }
}
