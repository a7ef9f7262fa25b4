/*
 * Helpers over sequences: list and set conversion, iteration, null filtering, joining, and a keyed
 * comparison of current items against original ones. DetermineChangesFrom indexes the originals by
 * key and walks the current items once, sorting each into new or updated. It then collects the
 * originals whose keys were never seen as removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Util;

namespace Velsara.Common.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Returns the source itself when it already is a list, else a new list of its items.
        /// </summary>
        public static List<T> AsList<T>(this IEnumerable<T> source)
        {
            // No copy is made when the source is already a list, so changing the returned list
            // also changes the source.
            return source as List<T> ?? source.ToList();
        }

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
        }

        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> source)
            where T : class
        {
            return source.Where(item => item != null);
        }

        public static string JoinStringsWith(this IEnumerable<string> values, string separator)
        {
            return string.Join(separator, values);
        }

        public static HashSet<T> ToHashSet<T>(this IEnumerable<T> source)
        {
            return new HashSet<T>(source);
        }

        /// <summary>
        /// Compares the current items with the original ones by key: current items without an
        /// original are new, those with one are updated, originals without a current item are
        /// removed.
        /// </summary>
        public static EnumerableChanges<TNew, TOriginal> DetermineChangesFrom<TNew, TOriginal, TKey>(
            this IEnumerable<TNew> currentItems,
            IEnumerable<TOriginal> originalItems,
            Func<TNew, TKey> currentKeySelector,
            Func<TOriginal, TKey> originalKeySelector)
        {
            var changes = new EnumerableChanges<TNew, TOriginal>();
            // Duplicate original keys, or a null key, make ToDictionary throw before any item is
            // compared.
            var originalsByKey = originalItems.ToDictionary(originalKeySelector);
            var currentKeys = new HashSet<TKey>();

            foreach (TNew currentItem in currentItems)
            {
                TKey key = currentKeySelector(currentItem);
                // Duplicate current keys are not rejected and each such item is classed on its
                // own, so two items sharing one unmatched key both become new.
                currentKeys.Add(key);

                if (originalsByKey.TryGetValue(key, out TOriginal originalItem))
                {
                    changes.UpdatedItems.Add(UpdatedEnumerableItem.Create(currentItem, originalItem));
                }
                else
                {
                    changes.NewItems.Add(currentItem);
                }
            }

            // Example: current keys 1 and 2 against original keys 2 and 3 give 1 as new, the pair
            // for 2 as updated and 3 as removed.
            changes.RemovedItems.AddRange(originalsByKey.Where(pair => !currentKeys.Contains(pair.Key)).Select(pair => pair.Value));
            return changes;
        }

        public static EnumerableChanges<T> DetermineChangesFrom<T, TKey>(
            this IEnumerable<T> currentItems,
            IEnumerable<T> originalItems,
            Func<T, TKey> keySelector)
        {
            // Passes the same key selector for both sides, then converts the two-type result to
            // one for a single item type.
            return EnumerableChanges.ConvertToChangesWithIdenticalItemType(
                currentItems.DetermineChangesFrom(originalItems, keySelector, keySelector));
        }
    }
}
