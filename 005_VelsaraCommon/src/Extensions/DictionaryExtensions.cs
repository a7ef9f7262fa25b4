/*
 * Reads dictionary entries without throwing on a missing key: the generic forms return default or
 * null, and the non-generic form returns null.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Velsara.Common.Extensions
{
    public static class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
        {
            return dictionary.TryGetValue(key, out TValue value) ? value : default(TValue);
        }

        public static object GetValueOrDefault(this IDictionary dictionary, object key)
        {
            // Contains is checked before the indexer, so a missing key returns null.
            return dictionary.Contains(key) ? dictionary[key] : default(object);
        }

        public static TValue? GetValueOrNull<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
            where TValue : struct
        {
            // Returning a nullable lets callers tell a missing key from a stored default such as
            // 0.
            return dictionary.TryGetValue(key, out TValue value) ? value : (TValue?)null;
        }
    }
}
