using System;
using System.IO;
using DotNetty.Buffers;

namespace Talbevia.Networking
{
    /// <summary>
    /// A read-only stream that takes its bytes out of a byte buffer, advancing its reader index.
    /// </summary>
    public class OutputByteBufferStream : Stream
    {
        private readonly IByteBuffer _buffer;

        public OutputByteBufferStream(IByteBuffer buffer)
        {
            _buffer = buffer ?? throw new ArgumentNullException(nameof(buffer));
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        /// <summary>
        /// The WriterIndex counts every byte written, read or not, while Position is the
        /// ReaderIndex. So Length minus Position is what is left: 100 written and 40 read leaves
        /// 60.
        /// </summary>
        public override long Length => _buffer.WriterIndex;

        public override long Position
        {
            get => _buffer.ReaderIndex;
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // Clamped to the readable bytes, so at the end this returns 0, which callers of Stream
            // take as the end of the stream.
            count = Math.Min(count, _buffer.ReadableBytes);
            _buffer.ReadBytes(buffer, offset, count);
            return count;
        }

        public override int ReadByte()
        {
            // -1 is Stream's end-of-stream value; a byte read comes back as 0 to 255.
            return _buffer.IsReadable() ? _buffer.ReadByte() : -1;
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    }
}
