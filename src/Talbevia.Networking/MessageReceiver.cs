using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using Talbevia.Common.Security;
using Talbevia.Networking.Extensions;
using DotNetty.Buffers;
using DotNetty.Codecs;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
    /// <summary>
    /// Turns each frame from MessageFramer back into the object it carries. An encrypted body is
    /// opened with the common password; while there is none, with each accepted password in turn,
    /// and the one that opens it becomes the common password of this connection.
    /// </summary>
    public class MessageReceiver : MessageToMessageDecoder<IByteBuffer>
    {
        private readonly IEncryption _encryption = new AesEncryption();
        private readonly PasswordManager _passwordManager;

        public MessageReceiver(PasswordManager passwordManager)
        {
            _passwordManager = passwordManager ?? throw new ArgumentNullException(nameof(passwordManager));
        }

        protected override void Decode(IChannelHandlerContext context, IByteBuffer message, List<object> output)
        {
            // Reading the header advances the reader index, leaving only the body in message.
            var header = message.ReadStructure<MessageHeader>();

            if (header.Encryption == Encryptors.None)
            {
                // Frames sent in clear, such as HostDescriptor or Error, decode without any
                // password.
                output.Add(BinaryEncoding.Decode(message));
                return;
            }

            var common = _passwordManager.CommonPassword;
            // Once a common password is set, only that password is tried. With no passwords at
            // all, nothing is tried and access is denied.
            var candidates = common.HasValue ? new[] { common.Value } : _passwordManager.ToArray();

            foreach (var password in candidates)
            {
                // Duplicate shares the bytes but has its own reader index. A failed try therefore
                // leaves the body intact for the next password.
                if (TryDecrypt(context, message.Duplicate(), password, out var value))
                {
                    if (!common.HasValue)
                    {
                        // The first password that opens a body is fixed for this connection.
                        _passwordManager.SetCommonPassword(password);
                    }

                    output.Add(value);
                    return;
                }
            }

            // Host reports a SecurityException to the viewer as a Critical error.
            throw new SecurityException("Access denied");
        }

        private bool TryDecrypt(IChannelHandlerContext context, IByteBuffer input, Password password, out object value)
        {
            // A fresh buffer is used for each attempt and released in finally, whatever the
            // outcome.
            var plain = context.Allocator.Buffer();
            try
            {
                _encryption.Decrypt(context, input, plain, password);
                value = BinaryEncoding.Decode(plain);
                return true;
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
            finally
            {
                plain.Release();
            }
        }
    }
}
