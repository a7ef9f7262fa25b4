using System.Collections.Generic;
using System.Globalization;
using Velsara.Common.Interfaces;

namespace Velsara.Common.Models
{
    /// <summary>
    /// Sales by payment method per partial period and for the whole period, with the VAT recap.
    /// </summary>
    public abstract class SalesReportBase : ReportBase, IPrintDataContainer
    {
        public List<SalesByPaymentMethodsPartialReport> PartialReports { get; set; }

        /// <summary>
        /// Null when a single partial period already covers the whole period.
        /// </summary>
        public SalesByPaymentMethodsPartialReport WholePeriodReport { get; set; }

        /// <summary>
        /// Null when the company is not a VAT payer.
        /// </summary>
        public List<PrintableVat> PrintableVats { get; set; }

        /// <summary>
        /// For example "Tržby za den" for a daily report.
        /// </summary>
        public override string ReportName => string.Format(GetReportString(nameof(Resources.ReportStrings.SalesReportName)), ReportTypeName);

        protected SalesReportBase()
        {
        }

        protected SalesReportBase(IReportHeaderData reportHeaderData, CultureInfo cultureInfo)
            : base(reportHeaderData, cultureInfo)
        {
        }
    }
}
