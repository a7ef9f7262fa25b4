using Velsara.Common.Attributes;
using Velsara.Pdf.Resources;

namespace Velsara.Pdf.Constants.Enums
{
    /// <summary>
    /// Payment state of a document in the report of documents; the description is printed.
    /// </summary>
    public enum DocumentDemandPaymentStatusEnum
    {
        [LocalizedDescription("DocumentDemandPaymentStatusUnpaid", typeof(PdfStrings))]
        Unpaid,

        [LocalizedDescription("DocumentDemandPaymentStatusPartiallyPaid", typeof(PdfStrings))]
        PartiallyPaid,

        [LocalizedDescription("DocumentDemandPaymentStatusPaid", typeof(PdfStrings))]
        Paid,
    }
}
