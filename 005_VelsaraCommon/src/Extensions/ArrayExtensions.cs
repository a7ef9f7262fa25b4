using System;

namespace Velsara.Common.Extensions
{
    public static class ArrayExtensions
    {
        /// <summary>
        /// Copies length items starting at index into a new array; a range outside the array
        /// throws.
        /// </summary>
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            var result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
    }
}
