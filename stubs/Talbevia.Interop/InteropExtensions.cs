// Stand-in for the native engine's interop layer (Talbevia.Interop): conversions to its objects.
using System;
using System.Net;
using Talbevia.Core.Interop;

namespace Talbevia.Interop.Extensions
{
    public static class InteropExtensions
    {
        public static IEndPoint ToNative(this IPEndPoint endPoint)
        {
            if (endPoint == null) throw new ArgumentNullException(nameof(endPoint));

            var res = Core.CreateEndPoint();
            res.Address = endPoint.ToString();
            return res;
        }
    }
}
