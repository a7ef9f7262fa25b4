using System.Globalization;
using System.Text;

namespace Velsara.Common.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        public static string EmptyIfNull(this string value)
        {
            return value ?? string.Empty;
        }

        public static string EmptyIfNullOrWhiteSpace(this string value)
        {
            return string.IsNullOrWhiteSpace(value) ? string.Empty : value;
        }

        /// <summary>
        /// Drops accents and other combining marks, so "Žluťoučký" becomes "Zlutoucky". Null stays
        /// null.
        /// </summary>
        public static string RemoveDiacritics(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder(value.Length);
            foreach (char character in value.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(character) != UnicodeCategory.NonSpacingMark)
                {
                    builder.Append(character);
                }
            }

            return builder.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// The form stored in the *Normalized search columns and compared with the typed search
        /// text: without diacritics and in lower case. Null stays null.
        /// </summary>
        public static string NormalizeForSearch(this string value)
        {
            return value?.RemoveDiacritics().ToLowerInvariant();
        }

        /// <summary>
        /// A typed price as SQLite writes a number: a decimal comma becomes a point. Null stays
        /// null.
        /// </summary>
        public static string NormalizeForSearchPrice(this string value)
        {
            return value?.Trim().Replace(',', '.');
        }
    }
}
