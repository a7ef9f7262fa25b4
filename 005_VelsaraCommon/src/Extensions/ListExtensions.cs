/*
 * Lets callers treat a null list the same as an empty one, either by substituting a new list or by
 * testing both cases together.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velsara.Common.Extensions
{
    public static class ListExtensions
    {
        public static List<T> EmptyIfNull<T>(this List<T> list)
        {
            return list ?? new List<T>();
        }

        public static bool IsNullOrEmpty<T>(this List<T> list)
        {
            return (list == null || !list.Any());
        }
    }
}
