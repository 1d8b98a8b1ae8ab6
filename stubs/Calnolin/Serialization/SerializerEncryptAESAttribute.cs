// Stand-in for the application framework (Calnolin): AES encryption of a serialized value under a key string.
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Calnolin.Serialization
{
    public sealed class SerializerEncryptAESAttribute : SerializerEncryptAttribute
    {
        private const int IvSize = 16;

        private readonly byte[] _key;

        /// <summary>
        /// The AES-256 key is the SHA-256 hash of the key string.
        /// </summary>
        public SerializerEncryptAESAttribute(string key)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));

            using (var sha = SHA256.Create())
            {
                _key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }

        /// <summary>
        /// Base64 of a random IV followed by the cipher text; null stays null.
        /// </summary>
        public override string Encrypt(string text)
        {
            if (text == null)
            {
                return null;
            }

            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(text);
                    return Convert.ToBase64String(aes.IV.Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray());
                }
            }
        }

        public override string Decrypt(string encryptedText)
        {
            if (encryptedText == null)
            {
                return null;
            }

            var data = Convert.FromBase64String(encryptedText);
            if (data.Length < IvSize)
            {
                throw new CryptographicException("The encrypted value is too short.");
            }

            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                aes.IV = data.Take(IvSize).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, IvSize, data.Length - IvSize));
                }
            }
        }
    }
}
