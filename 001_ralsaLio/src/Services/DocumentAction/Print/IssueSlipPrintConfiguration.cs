/*
 * Print configuration that adds the issue slip report type to the shared base settings.
 */
using ralsaLio.Constants;
using ralsaLio.Utils;

namespace ralsaLio.Services.DocumentAction.Print
{
    public class IssueSlipPrintConfiguration : DocumentPrintConfigurationBase
    {
        public IssueSlipReportType IssueSlipReportType { get; set; }
    }
}
