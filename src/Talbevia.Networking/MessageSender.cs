using System;
using Talbevia.Common.Extensions;
using Talbevia.Networking.Extensions;
using DotNetty.Buffers;
using DotNetty.Codecs;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    /// <summary>
    /// Turns each outbound object into a frame: a MessageHeader and the object's BinaryEncoding,
    /// encrypted with the common password unless there is none yet or the type is marked
    /// [IgnoreEncryption].
    /// </summary>
    public class MessageSender : MessageToByteEncoder<object>
    {
        private readonly IEncryption _encryption = new AesEncryption();
        private readonly PasswordManager _passwordManager;

        public MessageSender(PasswordManager passwordManager)
        {
            _passwordManager = passwordManager ?? throw new ArgumentNullException(nameof(passwordManager));
        }

        protected override void Encode(IChannelHandlerContext context, object message, IByteBuffer output)
        {
            var password = _passwordManager.CommonPassword;
            // Frames go in clear until MessageReceiver has fixed a common password. Types marked
            // [IgnoreEncryption] always go in clear.
            var encryption = password.HasValue && !message.IsEncryptionIgnored() ? Encryptors.AES : Encryptors.None;

            var body = context.Allocator.Buffer();
            try
            {
                BinaryEncoding.Encode(message, body);

                if (encryption == Encryptors.AES)
                {
                    // Ownership moves: the plain buffer is released here, and the new body is
                    // released in the outer finally, even if Encrypt throws.
                    var plain = body;
                    body = context.Allocator.Buffer();
                    try
                    {
                        _encryption.Encrypt(context, plain, body, password.Value);
                    }
                    finally
                    {
                        plain.Release();
                    }
                }

                // Size is the body length after encryption. A 20-byte encoding is sent with Size
                // 48.
                output.WriteBytes(new MessageHeader { Size = body.ReadableBytes, Encryption = encryption }.ToByteArray());
                output.WriteBytes(body);
            }
            finally
            {
                body.Release();
            }
        }
    }
}
