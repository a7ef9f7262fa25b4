/*
 * Builds report PDF file names stamped with the current local time.
 */
using System;

namespace ralsaLio.Utils
{
    public static class PdfHelper
    {
        public const string PdfExt = ".pdf";

        public static string SalesReportFileName => string.Format(ReportFileName, "PrehledTrzeb");
        public static string ItemsReportFileName => string.Format(ReportFileName, "PrehledPolozek");

        /// <summary>
        /// The doubled braces leave a literal {0} that string.Format later fills with the report
        /// name; each read takes a new timestamp.
        /// </summary>
        private static string ReportFileName => $"{{0}}_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}{PdfExt}";
    }
}
