/*
 * Cloning and attribute helpers: typed cloning of one object or of a sequence, a check for
 * IgnoreEncryptionAttribute, and single-attribute lookup on an object's runtime type or on a Type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talbevia.Contracts.Attributes;
using Calnolin.Extensions;

namespace Talbevia.Common.Extensions
{
    public static class ObjectExtensions
    {
        public static T Clone<T>(this ICloneable obj)
            where T : class
        {
            if (obj == null)
            {
                return null;
            }

            // A null source gives null, but a clone that is null or is not a T raises
            // InvalidCastException.
            var result = obj.Clone() as T;
            if (result == null)
            {
                throw new InvalidCastException();
            }
            return result;
        }

        /// <summary>
        /// The result is lazy, so items are cloned only as it is enumerated, and a null sequence
        /// gives an empty one.
        /// </summary>
        public static IEnumerable<T> Clone<T>(this IEnumerable<T> enumerable)
            where T : class, ICloneable
        {
            if (enumerable == null)
            {
                yield break;
            }

            foreach (var item in enumerable)
            {
                // A null item gives a null clone.
                yield return item.Clone<T>();
            }
        }

        public static bool IsEncryptionIgnored(this object obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }
            // True when at least one IgnoreEncryptionAttribute is found by the Calnolin
            // GetAttributes lookup.
            return obj.GetAttributes().Enumerate<IgnoreEncryptionAttribute>().Any();
        }

        public static bool TryGetSingleAttribute<T>(this object obj, out T attribute)
            where T : Attribute
        {
            if (obj == null)
            {
                throw new ArgumentNullException(nameof(obj));
            }

            return TryGetSingleAttribute(obj.GetType(), out attribute);
        }

        public static bool TryGetSingleAttribute<T>(this Type type, out T attribute)
            where T : Attribute
        {
            if (type == null)
            {
                throw new ArgumentNullException(nameof(type));
            }

            // SingleOrDefault yields null when no T is found and throws InvalidOperationException
            // when there are two or more. So false means none, and duplicates end in an exception.
            attribute = type.GetAttributes<T>().SingleOrDefault();

            return attribute != null;
        }
    }
}
