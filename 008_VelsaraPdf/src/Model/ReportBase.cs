using Velsara.Common.Models;

namespace Velsara.Pdf.Model
{
    /// <summary>
    /// Data of a document-like report (a document or a demand for payment): besides the layout
    /// texts it has a document number for the headline and paging, and the company register text
    /// printed above the footer.
    /// </summary>
    public abstract class ReportBase : ReportLayoutData
    {
        public string DocumentNumber { get; set; }

        /// <summary>
        /// Register entry of the company (court and file); blank leaves no room for it.
        /// </summary>
        public string RegisterInformation { get; set; }
    }
}
