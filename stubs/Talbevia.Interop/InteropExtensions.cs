// Stand-in for the native engine's interop layer (Talbevia.Interop): conversions to and from its objects.
using System;
using System.Net;
using System.Windows;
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

        /// <summary>
        /// A size without area is the empty size.
        /// </summary>
        public static Size ToManaged(this tagSIZE size)
        {
            return size.cx <= 0 || size.cy <= 0 ? Size.Empty : new Size(size.cx, size.cy);
        }
    }
}
