using System;
using System.Net;

namespace Talbevia.Contracts.Handshake
{
    /// <summary>
    /// A named peer with id and network end point.
    /// </summary>
    [Serializable]
    public class ConnectNode
    {
        public ConnectNode(Guid id, string name, IPEndPoint endPoint)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (endPoint == null)
            {
                throw new ArgumentNullException(nameof(endPoint));
            }

            Id = id;
            Name = name;
            EndPoint = endPoint;
        }

        /// <summary>
        /// Empty id and an IPAddress.Any:0 end point mark a node whose address is not yet known.
        /// </summary>
        public ConnectNode(string name) : this(Guid.Empty, name, new IPEndPoint(IPAddress.Any, 0))
        {
        }

        public IPEndPoint EndPoint { get; }

        public Guid Id { get; }

        public string Name { get; }

        public override string ToString()
        {
            return ToString(string.Empty);
        }

        /// <summary>
        /// "N" gives the name only, "S" shortens the id to 8 hex characters, and any other format
        /// gives the full id.
        /// </summary>
        public string ToString(string format)
        {
            // The "N" format has no dashes, for example 32 hex characters.
            var guid = Id == Guid.Empty ? "empty" : Id.ToString("N");
            if (string.Equals("N", format, StringComparison.InvariantCultureIgnoreCase))
            {
                return Name;
            }

            if (string.Equals("S", format, StringComparison.InvariantCultureIgnoreCase))
            {
                return string.Format("{0} ({1}, {2})", Name, guid.Length > 8 ? guid.Substring(0, 8) : guid, EndPoint);
            }

            return string.Format("{0} ({1}, {2})", Name, guid, EndPoint);
        }
    }
}
