/*
 * Extension methods that add items in bulk, remove items matching a condition, and add key/value
 * pairs to any ICollection, each working only through the collection's own Add and Remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Utils.Extensions
{
    public static class CollectionExtensions
    {
        public static void AddRange<TSource>(this ICollection<TSource> collection, IEnumerable<TSource> enumeration)
        {
            foreach (var item in enumeration)
            {
                collection.Add(item);
            }
        }

        public static void RemoveWhere<TSource>(this ICollection<TSource> collection, Func<TSource, bool> predicate)
        {
            // The matches are copied to an array first, because removing items while the Where
            // query is still enumerating the same collection would fail for collections such as
            // List<T>.
            foreach (var item in collection.Where(predicate).ToArray())
            {
                collection.Remove(item);
            }
        }

        public static void Add<TKey, TValue>(this ICollection<KeyValuePair<TKey, TValue>> collection, TKey key, TValue value)
        {
            collection.Add(new KeyValuePair<TKey, TValue>(key, value));
        }
    }
}
