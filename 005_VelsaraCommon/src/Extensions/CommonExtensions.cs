using System.Collections.Generic;
using System.Linq;

namespace Velsara.Common.Extensions
{
    public static class CommonExtensions
    {
        /// <summary>
        /// Whether the value equals one of the given values (by Equals).
        /// </summary>
        public static bool In<T>(this T value, params T[] values)
        {
            return values.Contains(value);
        }

        public static bool In<T>(this T value, IEnumerable<T> values)
        {
            return values.Contains(value);
        }

        public static bool NotIn<T>(this T value, params T[] values)
        {
            return !values.Contains(value);
        }

        public static bool NotIn<T>(this T value, IEnumerable<T> values)
        {
            return !values.Contains(value);
        }

        /// <summary>
        /// A sequence of the one item, also when it is null.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this T item)
        {
            return new[] { item };
        }
    }
}
