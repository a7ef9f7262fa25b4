/*
 * Base of the stock-item sales report: a list of per-item lines and a title built from a resource
 * string and the report type name.
 */
using System.Collections.Generic;
using System.Globalization;
using Velsara.Common.Interfaces;

namespace Velsara.Common.Models
{
    /// <summary>
    /// Quantities and prices sold per stock item over a period.
    /// </summary>
    public abstract class StockItemReportBase : ReportBase
    {
        public List<SaleByStockItem> ItemReportList { get; set; }

        /// <summary>
        /// Joins the title and ReportTypeName with a space; Trim drops the leftover space when
        /// ReportTypeName is empty or null.
        /// </summary>
        public override string ReportName => (GetReportString(nameof(Resources.ReportStrings.StockItemReportName)) + " " + ReportTypeName).Trim();

        protected StockItemReportBase(IReportHeaderData reportHeaderData, CultureInfo cultureInfo)
            : base(reportHeaderData, cultureInfo)
        {
        }
    }
}
