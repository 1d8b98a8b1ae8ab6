/*
 * Converts between unmanaged struct layouts and raw bytes through Marshal, pinning memory with a
 * GCHandle that is always freed in finally. ReadStructure reads exactly the marshaled size of T
 * from the buffer, advancing its reader index, then hands the bytes to ToStructure.
 */
using System;
using System.Runtime.InteropServices;
using DotNetty.Buffers;

namespace Talbevia.Networking.Extensions
{
	public static class ByteExtensions
	{
		public static T ReadStructure<T>(this IByteBuffer buffer) where T : struct
		{
			var bytes = new byte[Marshal.SizeOf<T>()];
			buffer.ReadBytes(bytes);

			return bytes.ToStructure<T>(0);
		}

		public static byte[] ToByteArray<T>(this T value) where T : struct
		{
			var size = Marshal.SizeOf<T>();
			// Pinning a boxed copy of the struct gives Marshal.Copy a stable address to read from.
			var handle = GCHandle.Alloc(value, GCHandleType.Pinned);

			try
			{
				var array = new byte[size];
				Marshal.Copy(handle.AddrOfPinnedObject(), array, 0, size);
				return array;
			}
			finally
			{
				handle.Free();
			}
		}

		public static T ToStructure<T>(this byte[] array, int offset = 0) where T : struct
		{
			var size = Marshal.SizeOf<T>();
			// Fewer bytes after the offset than T needs throw.
			if (array.Length - offset < size)
			{
				throw new ArgumentOutOfRangeException();
			}

			var handle = GCHandle.Alloc(array, GCHandleType.Pinned);

			try
			{
				// The offset is added to the pinned base address; for an 8-byte T, a 10-byte array
				// accepts offset 2 and throws at offset 3.
				return Marshal.PtrToStructure<T>(IntPtr.Add(handle.AddrOfPinnedObject(), offset));
			}
			finally
			{
				handle.Free();
			}
		}
	}
}
