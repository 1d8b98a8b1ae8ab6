using Talbevia.Common.Security;
using DotNetty.Buffers;
using DotNetty.Transport.Channels;

namespace Talbevia.Networking
{
	/// <summary>
	/// Represents an encryption used to encrypt and decrypt user messages.
	/// </summary>
	public interface IEncryption
	{
		/// <summary>
		/// Input bytes are transformed into the separate output buffer with the supplied secret;
		/// Clear resets kept state.
		/// </summary>
		void Clear();
		void Decrypt(IChannelHandlerContext context, IByteBuffer input, IByteBuffer output, Password secret);
		void Encrypt(IChannelHandlerContext context, IByteBuffer input, IByteBuffer output, Password secret);
	}
}
