/*
 * Prints an issue slip with the shared document fields plus the order date and order number, which
 * are set after the base constructor has built PrintableDocument.
 */
using Velsara.Print.Models.Documents;
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.Models
{
    public class RalsaLioPrintableIssueSlip : RalsaLioPrintableIssueSlipBase<PrintableIssueSlip>
    {
        public RalsaLioPrintableIssueSlip(IssueSlip document, Settings settings) : base(document, settings)
        {
            // A missing order date stays null; otherwise its DateTime part is printed.
            PrintableDocument.DateOrder = document.DateOrder?.DateTime;
            PrintableDocument.NumberOrder = document.NumberOrder;
        }
    }
}
