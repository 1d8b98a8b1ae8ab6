// Stand-in for the application framework (Calnolin): collection helpers (and the comparison of two collections).
using System;
using System.Collections.Generic;
using System.Linq;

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

        /// <summary>
        /// True when both hold the same items as many times each, in any order; two nulls are equal.
        /// </summary>
        public static bool ItemsEqual<T>(this IEnumerable<T> items, IEnumerable<T> other)
        {
            if (items == null || other == null)
            {
                return items == null && other == null;
            }

            var rest = other.ToList();
            foreach (var item in items)
            {
                var index = rest.FindIndex(o => EqualityComparer<T>.Default.Equals(o, item));
                if (index < 0)
                {
                    return false;
                }

                rest.RemoveAt(index);
            }

            return rest.Count == 0;
        }

        /// <summary>
        /// Replaces the collection's items with the given ones.
        /// </summary>
        public static void Set<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            if (collection == null) throw new ArgumentNullException(nameof(collection));

            var list = items?.ToList() ?? new List<T>();
            collection.Clear();
            list.ForEach(collection.Add);
        }

        /// <summary>
        /// Replaces the first item that matches with its upgrade, or adds a new item when none does.
        /// </summary>
        public static void AddOrUpgrade<T>(this IList<T> list, Func<T, bool> match, Func<T> add, Func<T, T> upgrade)
        {
            if (list == null) throw new ArgumentNullException(nameof(list));

            for (var i = 0; i < list.Count; i++)
            {
                if (match(list[i]))
                {
                    list[i] = upgrade(list[i]);
                    return;
                }
            }

            list.Add(add());
        }

        /// <summary>
        /// The items of the second that the first lacks.
        /// </summary>
        public static ItemsComparison<T> Compare<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            var firstItems = first?.ToList() ?? new List<T>();
            var secondItems = second?.ToList() ?? new List<T>();

            return new ItemsComparison<T>(secondItems.Except(firstItems).ToList());
        }

        public static TItem MaxBy<TItem, TKey>(this IEnumerable<TItem> items, Func<TItem, TKey> key)
        {
            return items.OrderByDescending(key).First();
        }

        public static ManagedList<T> ToManagedList<T>(this IEnumerable<T> items)
        {
            return new ManagedList<T>(items ?? Enumerable.Empty<T>());
        }
    }

    public class ItemsComparison<T>
    {
        public ItemsComparison(IReadOnlyList<T> presentInSecondOnly)
        {
            PresentInSecondOnly = presentInSecondOnly;
        }

        public IReadOnlyList<T> PresentInSecondOnly { get; }
    }
}
