// Stand-in for the application framework (Calnolin): copies and comparisons of property storages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Calnolin.Extensions
{
    public static class PropertyStorageExtensions
    {
        public static T Clone<T>(this PropertyStorage storage)
            where T : PropertyStorage
        {
            return (T)storage?.Clone();
        }

        /// <summary>
        /// The properties whose values differ: nested storages and lists are compared by what they hold.
        /// </summary>
        public static StorageComparison Compare(this PropertyStorage first, PropertyStorage second)
        {
            if (first == null) throw new ArgumentNullException(nameof(first));
            if (second == null) throw new ArgumentNullException(nameof(second));

            return new StorageComparison(Property.GetProperties(first.GetType()).Where(p => !AreEqual(first.GetValue(p), second.GetValue(p))).ToList());
        }

        private static bool AreEqual(object first, object second)
        {
            if (first is PropertyStorage firstStorage && second is PropertyStorage secondStorage)
            {
                return first.GetType() == second.GetType() && !firstStorage.Compare(secondStorage).Differences.Any();
            }

            if (first is IList firstList && second is IList secondList)
            {
                return firstList.Count == secondList.Count && firstList.Cast<object>().Zip(secondList.Cast<object>(), AreEqual).All(e => e);
            }

            return Equals(first, second);
        }
    }

    public class StorageComparison
    {
        public StorageComparison(IReadOnlyList<IProperty> differences)
        {
            Differences = differences;
        }

        public IReadOnlyList<IProperty> Differences { get; }
    }
}
