using System.Collections.Generic;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Models;

namespace Velsara.Pdf.Model.ReportOfDocuments
{
    /// <summary>
    /// Data of the report listing issued invoices or advance invoices.
    /// </summary>
    public class ReportOfDocumentsModel : ReportLayoutData
    {
        /// <summary>
        /// FV lists invoices; any other type lists advance invoices.
        /// </summary>
        public DocumentTypeEnum DocumentType { get; set; }

        public List<ReportOfDocumentModel> Documents { get; set; } = new List<ReportOfDocumentModel>();
    }
}
