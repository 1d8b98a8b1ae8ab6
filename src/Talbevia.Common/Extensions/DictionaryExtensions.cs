/*
 * Dictionary helpers: get-or-create for any IDictionary, and a key-only removal for
 * ConcurrentDictionary that discards the removed value.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Talbevia.Common.Extensions
{
    public static class DictionaryExtensions
    {
        public static TValue GetOrAdd<TKey, TValue>(this IDictionary<TKey, TValue> dictionary,
            TKey key, Func<TKey, TValue> factory)
        {
            if (dictionary == null)
                throw new ArgumentNullException(nameof(dictionary));
            if (factory == null)
                throw new ArgumentNullException(nameof(factory));

            // The factory runs only when the key is absent; a key already present returns its
            // stored value without calling factory.
            if (!dictionary.ContainsKey(key))
                dictionary.Add(key, factory(key));
            return dictionary[key];
        }

        public static bool TryRemove<TKey, TValue>(this ConcurrentDictionary<TKey, TValue> dictionary, TKey key)
        {
            if (dictionary == null)
                throw new ArgumentNullException(nameof(dictionary));

            TValue value;
            // Returns false when the key was not present.
            return dictionary.TryRemove(key, out value);
        }
    }
}
