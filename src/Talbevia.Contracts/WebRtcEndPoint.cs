/*
 * Describes an end point named by id and token strings rather than by an address; constructors
 * turn null into empty strings. Equality and hash codes cover both id and token and need the same
 * runtime type, while ToString shows only the id. CreateUnique makes a new end point whose id ends
 * in a random GUID.
 */
using System;
using System.Net;
using System.Text;

namespace Talbevia.Contracts {
    /// <summary>
    /// A web RTC end point, identified by an id and a token.
    /// </summary>
    [Serializable]
    public class WebRtcEndPoint : EndPoint, ICloneable
    {
        /// <summary>
        /// A prefix "cam" gives an id of "cam+" plus 32 hex digits (GUID "N" format, no hyphens); a
        /// null or empty prefix adds nothing, and the token stays empty.
        /// </summary>
        public static WebRtcEndPoint CreateUnique(string prefix = null) {
            var builder = new StringBuilder();
            if (!string.IsNullOrEmpty(prefix)) {
                builder.AppendFormat("{0}+", prefix);
            }

            builder.Append(Guid.NewGuid().ToString("N"));

            return new WebRtcEndPoint(builder.ToString());
        }

        public static bool operator ==(WebRtcEndPoint left, WebRtcEndPoint right) {
            return object.Equals(left, right);
        }

        public static bool operator !=(WebRtcEndPoint left, WebRtcEndPoint right) {
            return !(object.Equals(left, right));
        }

        public WebRtcEndPoint()
            : this(string.Empty, string.Empty) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebRtcEndPoint" /> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="token">The token.</param>
        public WebRtcEndPoint(string id, string token) {
            // Null turns into an empty string here, but the public setters can still assign null
            // later.
            Id = id ?? string.Empty;
            Token = token ?? string.Empty;
        }

        public WebRtcEndPoint(string id) : this(id, string.Empty) { }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        public string Token { get; set; }

        /// <summary>
        /// The token is left out, so two end points with the same id but different tokens print
        /// alike yet compare unequal.
        /// </summary>
        public override string ToString() {
            return "rtc://" + Id;
        }

        public override int GetHashCode() {
            unchecked {
                var hash = (Id != null ? Id.GetHashCode() : 0);
                hash = (hash * 397) ^ (Token != null ? Token.GetHashCode() : 0);
                return hash;
            }
        }


        public override bool Equals(object obj) {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a derived instance never equals a base one, even with the
            // same id and token.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((WebRtcEndPoint)obj);
        }

        public object Clone() {
            return new WebRtcEndPoint(Id, Token);
        }

        /// <summary>
        /// Both comparisons are ordinal and case-sensitive.
        /// </summary>
        protected bool Equals(WebRtcEndPoint other) {
            return string.Equals(Id, other.Id) && string.Equals(Token, other.Token);
        }
    }
}
