using System;
using System.Globalization;
using Velsara.Common.Interfaces;

namespace Velsara.Common.Models
{
    /// <summary>
    /// Report over a period for one cash box; the header texts are copied from the header data
    /// when the report is made.
    /// </summary>
    public abstract class ReportBase : ReportLayoutData
    {
        public DateTime StartOfPeriod { get; set; }

        public DateTime EndOfPeriod { get; set; }

        public string CashBoxName { get; set; }

        public bool IsCashBoxNameVisible { get; set; }

        public string BusinessPremises { get; set; }

        public string StreetWithNumber { get; set; }

        public string City { get; set; }

        /// <summary>
        /// Kind of the report within its type, e.g. the period it sums; empty when there is none.
        /// </summary>
        protected abstract string ReportTypeName { get; }

        protected ReportBase()
        {
        }

        protected ReportBase(IReportHeaderData reportHeaderData, CultureInfo cultureInfo)
        {
            CompanyName = reportHeaderData.CompanyName;
            IdentificationNumber = reportHeaderData.IdentificationNumber;
            BusinessPremises = reportHeaderData.BusinessPremises;
            StreetWithNumber = reportHeaderData.StreetWithNumber;
            City = reportHeaderData.City;
            CashBoxName = reportHeaderData.CashBoxName;
            CultureInfo = cultureInfo;
        }

        /// <summary>
        /// Looks the report name up in the report's culture.
        /// </summary>
        protected string GetReportString(string resource)
        {
            return Resources.ReportStrings.ResourceManager.GetString(resource, CultureInfo);
        }
    }
}
