using System;
using System.Runtime.InteropServices;
using DotNetty.Buffers;

namespace Talbevia.Networking.Extensions
{
	public static class ByteExtensions
	{
		public static T ReadStructure<T>(this IByteBuffer buffer) where T : struct
		{
			// Reads exactly the marshalled size of T and advances the reader index by that much.
			var bytes = new byte[Marshal.SizeOf<T>()];
			buffer.ReadBytes(bytes);

			return bytes.ToStructure<T>(0);
		}

		public static byte[] ToByteArray<T>(this T str) where T : struct
		{
			var size = Marshal.SizeOf<T>();
			// The boxed copy is pinned so its address stays fixed during the copy; it is always
			// freed.
			var ptr = GCHandle.Alloc(str, GCHandleType.Pinned);

			try
			{
				var array = new byte[size];
				Marshal.Copy(ptr.AddrOfPinnedObject(), array, 0, size);
				return array;
			}
			finally
			{
				ptr.Free();
			}
		}

		public static T ToStructure<T>(this byte[] array, int offset = 0) where T : struct
		{
			var size = Marshal.SizeOf<T>();
			// Example: a 10-byte array, offset 4, and an 8-byte T leave 6 bytes, which is too few
			// and throws.
			if (array.Length - offset < size)
			{
				throw new ArgumentOutOfRangeException();
			}

			// Pinning keeps the GC from moving the array while PtrToStructure reads from it.
			var ptr = GCHandle.Alloc(array, GCHandleType.Pinned);

			try
			{
				var value = Marshal.PtrToStructure<T>(IntPtr.Add(ptr.AddrOfPinnedObject(), offset));

				return value;
			}
			finally
			{
				ptr.Free();
			}
		}
	}
}
