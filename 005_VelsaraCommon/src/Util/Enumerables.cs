using System.Collections.Generic;
using System.Linq;

namespace Velsara.Common.Util
{
    /// <summary> Common enumerables helper methods. </summary>
    public static class Enumerables
    {
        public static IEnumerable<T> Create<T>(params T[] items)
        {
            // Returns the params array itself, not a copy; a caller passing an existing array gets
            // that same array back.
            return items;
        }

        /// <summary> Creates enumerable by concatenating specified enumerables. </summary>
        /// <typeparam name="T"> The enumerable type. </typeparam>
        /// <param name="enumerables"> The enumerables. </param>
        /// <returns> Enumerable concatenated from specified enumerables. </returns>
        public static IEnumerable<T> ConcatEnumerables<T>(params IEnumerable<T>[] enumerables)
        {
            // Lazy. The Select wrapper keeps the result from being cast back to a source
            // collection. A null element throws when enumerated.
            return enumerables.SelectMany(enumerable => enumerable.Select(item => item));
        }
    }
}
