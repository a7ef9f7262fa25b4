/*
 * Raw document data for the document report; the DocumentGridRow constructor maps each of its
 * fields one to one.
 */
using Velsara.Common.Constants.Enums;

namespace ralsaLio.Models.GridRows.GridRowEntities
{
    public class DocumentReportGridRowEntity : ReportGridRowEntityBase
    {
        public string DocumentNumber { get; set; }

        public string CompanyName { get; set; }

        public string Name { get; set; }

        public DocumentTypeEnum DocumentType { get; set; }

        public decimal TotalPrice { get; set; }
    }
}
