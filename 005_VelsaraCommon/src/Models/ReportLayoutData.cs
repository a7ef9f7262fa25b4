using System;
using System.Globalization;

namespace Velsara.Common.Models
{
    /// <summary>
    /// Texts every report layout prints on each page: report name, company, identification number
    /// and creation time.
    /// </summary>
    public abstract class ReportLayoutData
    {
        public virtual string ReportName { get; set; }

        public string CompanyName { get; set; }

        public string IdentificationNumber { get; set; }

        public DateTime CreationTime { get; set; } = DateTime.Now;

        /// <summary>
        /// Culture the report texts are printed in.
        /// </summary>
        public CultureInfo CultureInfo { get; set; }
    }
}
