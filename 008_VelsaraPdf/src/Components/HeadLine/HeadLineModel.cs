/*
 * Carries the company name and report title that the header line draws.
 */
namespace Velsara.Pdf.Components.HeadLine
{
    public class HeadLineModel
    {
        public string CompanyName { get; set; }
        public string ReportNameWithNumber { get; set; }
    }
}
