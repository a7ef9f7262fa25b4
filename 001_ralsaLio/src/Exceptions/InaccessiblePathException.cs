/*
 * Turns an UnauthorizedAccessException into a localized access-denied message that names the path
 * quoted in the original message, falling back to the original text.
 */
using System;
using System.Text.RegularExpressions;
using ralsaLio.Resources;

namespace ralsaLio.Exceptions
{
    public class InaccessiblePathException : Exception
    {
        public override string Message { get; }

        public InaccessiblePathException(UnauthorizedAccessException e)
        {
            var path = GetInaccessiblePath(e?.Message);
            Message = path == null ? e?.Message : string.Format(Strings.AccessToPathDenied, path);
        }

        private string GetInaccessiblePath(string message)
        {
            if (!string.IsNullOrEmpty(message))
            {
                // Lazy match between delimiters, where a double quote, single quote or comma each
                // counts; the last match wins, so "Access to the path 'C:\a.txt' is denied."
                // yields C:\a.txt.
                var matches = Regex.Matches(message, "[\",'].+?[\",']");
                if (matches.Count > 0)
                {
                    return matches[matches.Count - 1].Value.Trim('"', '\'');
                }
            }

            return null;
        }
    }
}
