using System;
using System.Net;


namespace Talbevia.Contracts {
    /// <summary>
    /// An entry that holds the IP end points of a full duplex network connection.
    /// </summary>
    [Serializable]
    public class IPMediaNetworkEntry : MediaNetworkEntry
    {
        public static IPEndPoint AnyEndPoint
        {
            // A fresh instance on every read, because IPEndPoint is mutable and a shared one could
            // be changed by any caller.
            get { return new IPEndPoint(IPAddress.Any, 0); }
        }

        /// <summary>
        /// Constructor that is used in derived classes.
        /// </summary>
        /// <param name="entry">Another entry to copy the properties from.</param>
        protected IPMediaNetworkEntry(IPMediaNetworkEntry entry)
            : base(entry) {
            // The passphrase is copied, not regenerated, so a copy keeps the same key.
            Protocol = entry.Protocol;
            Passphrase = entry.Passphrase;
        }

        public static bool operator ==(IPMediaNetworkEntry left, IPMediaNetworkEntry right) {
            // object.Equals handles null on either side before calling Equals, so == never throws
            // on null.
            return object.Equals(left, right);
        }

        public static bool operator !=(IPMediaNetworkEntry left, IPMediaNetworkEntry right) {
            return !(object.Equals(left, right));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IPMediaNetworkEntry"/> class.
        /// </summary>
        /// <param name="protocol">Protocol of the network connection.</param>
        /// <param name="sourceEndPoint">The source end point.</param>
        /// <param name="targetEndPoint">The target end point.</param>
        /// <param name="passphrase">The passphrase that shall be used for encryption, or <c>null</c> to generate one.</param>
        public IPMediaNetworkEntry(IPMediaProtocol protocol, IPEndPoint sourceEndPoint, IPEndPoint targetEndPoint, string passphrase = null)
            : base(sourceEndPoint, targetEndPoint) {
            Protocol = protocol;
            // A null passphrase becomes a new GUID string, so two entries built from the same end
            // points without one never compare equal.
            Passphrase = passphrase ?? Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Gets the passphrase that is used for encryption on connections that require it.
        /// </summary>
        public string Passphrase { get; }

        /// <summary>
        /// Gets the protocol.
        /// </summary>
        public IPMediaProtocol Protocol { get; }

        public override bool Equals(object obj) {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match: an instance of a derived class never equals a base instance with
            // the same values.
            if (obj.GetType() != GetType()) return false;
            return Equals((IPMediaNetworkEntry)obj);
        }

        public override int GetHashCode() {
            unchecked {
                int hash = base.GetHashCode();
                // Covers the same fields as Equals. Unchecked lets the product wrap instead of throwing.
                hash = (hash * 397) ^ (Passphrase != null ? Passphrase.GetHashCode() : 0);
                hash = (hash * 397) ^ (int)Protocol;
                return hash;
            }
        }

        public override string ToString() {
            // Prints only whether a passphrase is set, never its text.
            return string.Format("{0} (protocol: {1}, passphrase: {2})", base.ToString(), Protocol, Passphrase.Length > 0);
        }

        public override object Clone() {
            return new IPMediaNetworkEntry(this);
        }

        public override MediaNetworkEntry Reverse() {
            // Protocol and passphrase stay the same, so both directions share the key. The casts
            // hold for end points set by the public constructor.
            return new IPMediaNetworkEntry(Protocol, (IPEndPoint)TargetEndPoint, (IPEndPoint)SourceEndPoint, Passphrase);
        }

        /// <summary>
        /// Updates the source IP end point.
        /// </summary>
        /// <param name="address">The IP address.</param>
        /// <param name="port">The port.</param>
        /// <returns>The new IP media network entry.</returns>
        /// <exception cref="System.ArgumentException">At least one of the arguments must not be <c>null</c>.</exception>
        public IPMediaNetworkEntry UpdateSource(IPAddress address, int? port = default(int?)) {
            // Returns a new entry and leaves this instance as it is.
            var newEndPoint = UpdateEndPoint((IPEndPoint)SourceEndPoint, address, port);
            return new IPMediaNetworkEntry(Protocol, newEndPoint, (IPEndPoint)TargetEndPoint, Passphrase);
        }

        /// <summary>
        /// Updates the target IP end point.
        /// </summary>
        /// <param name="address">The IP address.</param>
        /// <param name="port">The port.</param>
        /// <returns>The new IP media network entry.</returns>
        /// <exception cref="System.ArgumentException">At least one of the arguments must not be <c>null</c>.</exception>
        public IPMediaNetworkEntry UpdateTarget(IPAddress address, int? port = default(int?)) {
            var newEndPoint = this.UpdateEndPoint((IPEndPoint)TargetEndPoint, address, port);
            return new IPMediaNetworkEntry(Protocol, (IPEndPoint)SourceEndPoint, newEndPoint, Passphrase);
        }

        /// <summary>
        /// The caller guarantees that other is non-null and of the same type.
        /// </summary>
        protected bool Equals(IPMediaNetworkEntry other) {
            return base.Equals(other)
                && string.Equals(Passphrase, other.Passphrase)
                && Protocol == other.Protocol;
        }

        #region Utilities

        private IPEndPoint UpdateEndPoint(IPEndPoint endPoint, IPAddress address, int? port) {
            if (endPoint == null) throw new ArgumentNullException(nameof(endPoint));
            if (address == null && port == null) throw new ArgumentException();
            var updatedAddress = address ?? endPoint.Address;
            var updatedPort = port ?? endPoint.Port;
            // IPEndPoint rejects ports outside 0 to 65535 with ArgumentOutOfRangeException.
            return new IPEndPoint(updatedAddress, updatedPort);
        }

        #endregion

    }
}
