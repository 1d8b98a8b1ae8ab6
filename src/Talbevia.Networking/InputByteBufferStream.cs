using System;
using System.IO;
using DotNetty.Buffers;

namespace Talbevia.Networking
{
    /// <summary>
    /// A write-only stream that appends what is written to it into a byte buffer.
    /// </summary>
    public class InputByteBufferStream : Stream
    {
        private readonly IByteBuffer _buffer;

        /// <summary>
        /// The stream never releases the buffer, and Dispose is not overridden. The caller keeps
        /// ownership.
        /// </summary>
        public InputByteBufferStream(IByteBuffer buffer)
        {
            _buffer = buffer ?? throw new ArgumentNullException(nameof(buffer));
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        /// <summary>
        /// Length and Position count from the buffer's start. If 10 bytes were already written,
        /// writing 5 more gives 15.
        /// </summary>
        public override long Length => _buffer.WriterIndex;

        public override long Position
        {
            get => _buffer.WriterIndex;
            set => throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _buffer.WriteBytes(buffer, offset, count);
        }

        public override void WriteByte(byte value)
        {
            _buffer.WriteByte(value);
        }

        /// <summary>
        /// Writes land in the buffer at once, so there is nothing to flush.
        /// </summary>
        public override void Flush()
        {
        }

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }
}
