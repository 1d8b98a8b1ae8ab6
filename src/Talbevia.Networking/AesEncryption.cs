using System.Security.Cryptography;
using System.Text;
using Talbevia.Common.Security;
using DotNetty.Buffers;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    /// <summary>
    /// Encryptors.AES: AES-256 in CBC mode, the key derived from the password's hash and a fresh
    /// IV written in front of each encrypted body.
    /// </summary>
    public class AesEncryption : IEncryption
    {
        /// <summary>
        /// Nothing is held between calls, because each call builds and disposes its own Aes.
        /// </summary>
        public void Clear()
        {
        }

        public void Decrypt(IChannelHandlerContext context, IByteBuffer input, IByteBuffer output, Password secret)
        {
            using (var aes = CreateAes(secret))
            {
                // BlockSize is in bits, so 128 / 8 gives the 16-byte IV that Encrypt writes in
                // front.
                var iv = new byte[aes.BlockSize / 8];
                input.ReadBytes(iv);
                aes.IV = iv;

                // Everything after the IV is cipher, so the whole input is consumed.
                var cipher = new byte[input.ReadableBytes];
                input.ReadBytes(cipher);

                using (var decryptor = aes.CreateDecryptor())
                {
                    // With a wrong key, the padding check usually fails and throws.
                    // MessageReceiver relies on this to reject a password.
                    output.WriteBytes(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
        }

        public void Encrypt(IChannelHandlerContext context, IByteBuffer input, IByteBuffer output, Password secret)
        {
            using (var aes = CreateAes(secret))
            {
                aes.GenerateIV();

                var plain = new byte[input.ReadableBytes];
                input.ReadBytes(plain);

                using (var encryptor = aes.CreateEncryptor())
                {
                    // The IV goes first so Decrypt can read it off. A 20-byte input becomes 16 +
                    // 32 = 48 bytes.
                    output.WriteBytes(aes.IV);
                    output.WriteBytes(encryptor.TransformFinalBlock(plain, 0, plain.Length));
                }
            }
        }

        private static Aes CreateAes(Password secret)
        {
            var aes = Aes.Create();

            using (var sha = SHA256.Create())
            {
                // SHA-256 gives 32 bytes, which makes an AES-256 key. The mode is Aes.Create's
                // default, CBC with PKCS7 padding.
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(secret.ToString()));
            }

            return aes;
        }
    }
}
