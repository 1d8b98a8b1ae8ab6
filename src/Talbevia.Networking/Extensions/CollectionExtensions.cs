using System;
using System.Collections.Generic;

namespace Talbevia.Networking.Extensions
{
	public static class CollectionExtensions
	{
		public static void SwapItems<T>(this IList<T> list, int i1, int i2)
		{
			// Only upper bounds are checked; a negative index falls to the list's own indexer.
			if (i1 >= list.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(i1));
			}

			if (i2 >= list.Count)
			{
				throw new ArgumentOutOfRangeException(nameof(i2));
			}

			// Equal indices are a no-op after validation, so an equal pair past the end still
			// throws.
			if (i1 == i2)
			{
				return;
			}

			var item = list[i1];
			list[i1] = list[i2];
			list[i2] = item;
		}
	}
}
