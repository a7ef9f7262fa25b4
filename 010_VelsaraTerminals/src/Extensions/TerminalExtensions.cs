/*
 * Converts between byte arrays and strings using ASCII. Null or empty input gives an empty result
 * instead of an exception.
 */
namespace Velsara.Terminals.Extensions
{
    using System;
    using System.Text;
    using Utils;

    internal static class TerminalExtensions
    {
        /// <summary>
        /// Under Encoding.ASCII, bytes above 0x7F decode to '?'.
        /// </summary>
        internal static string ToAsciiString(this byte[] asciiBytes)
        {
            if (asciiBytes == null || asciiBytes.Length == 0)
            {
                return string.Empty;
            }
            return Encoding.ASCII.GetString(asciiBytes);
        }

        /// <summary>
        /// Characters outside ASCII become '?' bytes, so non-ASCII text does not round-trip.
        /// </summary>
        internal static byte[] ToAsciiBytes(this string asciiString)
        {
            if (String.IsNullOrEmpty(asciiString))
            {
                return new byte[0];
            }
            return Encoding.ASCII.GetBytes(asciiString);
        }
    }
}
