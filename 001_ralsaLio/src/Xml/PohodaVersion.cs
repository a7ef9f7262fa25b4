/*
 * Parses a version string of space-separated tokens into nullable parts. The first token is
 * "version.subversion". When there are exactly three tokens, the middle one is kept as PhLine. The
 * last token is read as a build date in parentheses. Any part that does not parse stays null; for
 * example, "12.3" gives Version 12 and Subversion 3, while "12.3.1" leaves both null.
 */
using Prism.Unity;
using System;
using System.Globalization;
using System.Linq;

namespace ralsaLio.Xml
{
    public class PohodaVersion
    {
        public int? Version { get; private set; }
        public int? Subversion { get; private set; }
        public string PhLine { get; private set; }
        public DateTime? DateOfBuild { get; private set; }

        /// <summary>
        /// A null argument throws on Split. Empty or blank input leaves everything null. With one
        /// token, that token is also tried as the date and fails. With two or four or more tokens,
        /// PhLine stays null.
        /// </summary>
        public PohodaVersion(string rawVersion)
        {
            string[] responseRawStrings = rawVersion.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (responseRawStrings.Length == 0)
            {
                return;
            }

            var versionAndSubversion = responseRawStrings[0];

            ParseVersionAndSubversion(versionAndSubversion);

            if (responseRawStrings.Length == 3)
            {
                var phLine = responseRawStrings[1];

                ParsePhLine(phLine);
            }

            var date = responseRawStrings.Last();

            ParseDateOfBuild(date);
        }

        private void ParseVersionAndSubversion(string rawVersionAndSubversion)
        {
            var versionAndSubversion = rawVersionAndSubversion.Split(new char[] { '.' });

            // Exactly one dot is required; otherwise both numbers stay null.
            if (versionAndSubversion.Length != 2)
            {
                return;
            }

            if (int.TryParse(versionAndSubversion[0], out int version))
            {
                Version = version;
            }

            if (int.TryParse(versionAndSubversion[1], out int subVersion))
            {
                Subversion = subVersion;
            }
        }

        private void ParsePhLine(string rawPhLine)
        {
            PhLine = rawPhLine;
        }

        private void ParseDateOfBuild(string rawDate)
        {
            // Trim strips any run of leading and trailing parentheses, not just one pair.
            rawDate = rawDate.Trim('(', ')');

            // The format needs a two-digit day, a one- or two-digit month and a four-digit year;
            // anything else leaves DateOfBuild null.
            if (DateTime.TryParseExact(rawDate, "dd.M.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateOfBuild))
            {
                DateOfBuild = dateOfBuild;
            }
        }
    }
}
