// Stand-in for the application framework (Calnolin): collection helpers.
using System;
using System.Collections.Generic;

namespace Calnolin.Extensions
{
    public static class CollectionExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));

            foreach (var item in items)
            {
                action(item);
            }
        }
    }
}
