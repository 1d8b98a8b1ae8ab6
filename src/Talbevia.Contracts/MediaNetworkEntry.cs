using System;
using System.Net;

namespace Talbevia.Contracts {
    /// <summary>
    /// A base class to describe a bi-directional network connection.
    /// </summary>
    [Serializable]
    public abstract class MediaNetworkEntry : ICloneable
    {
        public static bool operator ==(MediaNetworkEntry left, MediaNetworkEntry right) {
            // object.Equals handles null operands, so comparing against null never throws.
            return object.Equals(left, right);
        }

        public static bool operator !=(MediaNetworkEntry left, MediaNetworkEntry right) {
            return !(object.Equals(left, right));
        }

        /// <summary>
        /// Constructor that is used in derived classes.
        /// </summary>
        /// <param name="entry">Another entry to copy the properties from.</param>
        protected MediaNetworkEntry(MediaNetworkEntry entry) {
            if (entry == null) {
                throw new ArgumentNullException(nameof(entry));
            }
            // End point references are shared with the source entry. IPEndPoint is mutable, so a
            // change made through one entry shows in both.
            SourceEndPoint = entry.SourceEndPoint;
            TargetEndPoint = entry.TargetEndPoint;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MediaNetworkEntry" /> class.
        /// </summary>
        /// <param name="sourceEndPoint">The source end point.</param>
        /// <param name="targetEndPoint">The target end point.</param>
        /// <exception cref="System.ArgumentNullException"/>
        protected MediaNetworkEntry(EndPoint sourceEndPoint, EndPoint targetEndPoint) {
            if (sourceEndPoint == null) {
                throw new ArgumentNullException(nameof(sourceEndPoint));
            }

            if (targetEndPoint == null) {
                throw new ArgumentNullException(nameof(targetEndPoint));
            }
            SourceEndPoint = sourceEndPoint;
            TargetEndPoint = targetEndPoint;
        }

        /// <summary>
        /// Gets the source end point.
        /// </summary>
        public EndPoint SourceEndPoint { get; }

        /// <summary>
        /// Gets the target end point.
        /// </summary>
        public EndPoint TargetEndPoint { get; }

        public override string ToString() {
            return string.Format("{0} => {1}", SourceEndPoint, TargetEndPoint);
        }

        public override bool Equals(object obj) {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Exact type match: entries of different subclasses never compare equal, even with the
            // same end points.
            if (obj.GetType() != GetType()) return false;
            return Equals((MediaNetworkEntry)obj);
        }

        public override int GetHashCode() {
            unchecked {
                // Hashes the same two fields Equals compares, so equal entries hash alike.
                var hashCode = (SourceEndPoint != null ? SourceEndPoint.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (TargetEndPoint != null ? TargetEndPoint.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Clones the current instance.
        /// </summary>
        /// <returns>A copy of the instance.</returns>
        public abstract object Clone();

        /// <summary>
        /// Reverses the current instance, effectively inverting source side and target side.
        /// </summary>
        /// <returns>Returns the reversed copy of the instance.</returns>
        public abstract MediaNetworkEntry Reverse();

        protected virtual bool Equals(MediaNetworkEntry other) {
            // The two-argument Equals here is the static object.Equals. End points compare by
            // their own value equality, and a pair of nulls counts as equal.
            return Equals(SourceEndPoint, other.SourceEndPoint) && Equals(TargetEndPoint, other.TargetEndPoint);
        }
    }
}
