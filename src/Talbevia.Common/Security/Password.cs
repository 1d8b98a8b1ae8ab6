/*
 * Holds a password only as a Hash string. Create, the public constructor and the implicit
 * conversion from string hash their input, while CreateFromHash, Empty and Clone store the given
 * string unchanged. Equality, both operators and GetHashCode use Hash alone, compared ordinally.
 * Converting back to string yields the hash, so feeding that string through the implicit
 * conversion again hashes it a second time.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Talbevia.Common.Security
{
    [Serializable]
    public struct Password : ICloneable
    {
        #region Null pattern

        public static Password Create(string password)
        {
            return new Password(password);
        }

        public static Password CreateFromHash(string hash)
        {
            return new Password(hash, computeHash: false);
        }

        /// <summary>
        /// Empty holds an empty string, not the digest of one, so Create("") does not equal Empty;
        /// default(Password) has a null Hash and equals neither.
        /// </summary>
        public static Password Empty => new Password(string.Empty, computeHash: false);

        #endregion

        #region Operators

        public static bool operator ==(Password left, Password right)
        {
            return left.Equals(right);
        }

        public static implicit operator Password(string plain)
        {
            return new Password(plain);
        }

        public static implicit operator string(Password password)
        {
            return password.ToString();
        }

        public static bool operator !=(Password left, Password right)
        {
            return !left.Equals(right);
        }

        #endregion

        #region Static methods

        private static string ComputeSHA256(string plainData)
        {
            if (plainData == null)
            {
                throw new ArgumentNullException(nameof(plainData));
            }

            using var sha = SHA256.Create();
            var       hash = sha.ComputeHash(Encoding.UTF8.GetBytes(plainData));

            var builder = new StringBuilder();

            foreach (var b in hash)
            {
                // Each of the 32 digest bytes becomes two lowercase hex digits, giving a
                // 64-character string.
                builder.Append(b.ToString("x2"));
            }

            return builder.ToString();
        }

        #endregion

        #region Constructors and Destructors

        private Password(string plainPassword, bool computeHash)
        {
            // Null input becomes an empty string, so Create(null) equals Create("") and
            // ComputeSHA256 never receives null from here.
            plainPassword = plainPassword ?? string.Empty;

            Hash = computeHash ? ComputeSHA256(plainPassword) : plainPassword;
        }

        public Password(string plainPassword)
            : this(plainPassword, true)
        {
        }

        #endregion

        #region Public properties and methods

        public string Hash { get; }

        public override string ToString()
        {
            return Hash;
        }

        #endregion

        #region Equals, GetHashCode and comparison methods

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            return obj is Password password && Equals(password);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return Hash?.GetHashCode() ?? 0;
            }
        }

        #endregion

        public object Clone()
        {
            // Passing false keeps the existing hash rather than hashing it again.
            return new Password(Hash, false);
        }

        public bool Equals(Password other)
        {
            return string.Equals(Hash, other.Hash);
        }
    }
}
