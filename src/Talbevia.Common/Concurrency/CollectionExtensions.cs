using System;
using System.Collections.Generic;

namespace Talbevia.Common.Concurrency
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Runs the action on every item; an item that throws does not keep the others from
        /// their turn, and its exception is dropped.
        /// </summary>
        public static void ForEachSafe<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
            {
                try
                {
                    action(item);
                }
                catch (Exception)
                {
                    // do nothing
                }
            }
        }
    }
}
