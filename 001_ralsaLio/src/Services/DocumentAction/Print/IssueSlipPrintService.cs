/*
 * Supplies the issue slip report variants to the print base: the standard slip and the bill of
 * delivery, each in Czech and in English. Each chosen variant becomes an IssueSlipPrintContainer
 * built from its culture and report type.
 */
using System.Collections.Generic;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.PrintContainers.Documents;
using ralsaLio.Resources;
using ralsaLio.Utils;

namespace ralsaLio.Services.DocumentAction.Print
{
    public class IssueSlipPrintService : DocumentPrintServiceBase<IssueSlip, IssueSlipItem, IssueSlipPrintConfiguration>
    {
        /// <summary>
        /// Only CultureInfo and IssueSlipReportType reach the container; PrintSetName serves only
        /// as the button label.
        /// </summary>
        protected override IPrintable GetPrintable(IssueSlipPrintConfiguration printConfiguration, IssueSlip issueSlip)
        {
            return new IssueSlipPrintContainer(issueSlip, 
                printConfiguration.CultureInfo, 
                printConfiguration.IssueSlipReportType);
        }

        /// <summary>
        /// This is an iterator, so each enumeration builds fresh configuration objects. The yield
        /// order here sets the order of the buttons in the action sheet.
        /// </summary>
        protected override IEnumerable<IssueSlipPrintConfiguration> GetPrintReport()
        {
            yield return new IssueSlipPrintConfiguration
            {
                PrintSetName = Strings.IssueSlip,
                CultureInfo = CultureInfoHelper.CzechCultureInfo,
                IssueSlipReportType = IssueSlipReportType.Standard,
            };

            yield return new IssueSlipPrintConfiguration
            {
                PrintSetName = Strings.IssueSlipInEnglish,
                CultureInfo = CultureInfoHelper.EnglishCultureInfo,
                IssueSlipReportType = IssueSlipReportType.Standard,
            };

            yield return new IssueSlipPrintConfiguration
            {
                PrintSetName = Strings.BillOfDelivery,
                CultureInfo = CultureInfoHelper.CzechCultureInfo,
                IssueSlipReportType = IssueSlipReportType.BillOfDelivery,
            };

            yield return new IssueSlipPrintConfiguration
            {
                PrintSetName = Strings.BillOfDeliveryInEnglish,
                CultureInfo = CultureInfoHelper.EnglishCultureInfo,
                IssueSlipReportType = IssueSlipReportType.BillOfDelivery,
            };
        }
    }
}
