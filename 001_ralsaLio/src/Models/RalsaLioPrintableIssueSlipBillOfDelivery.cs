/*
 * Prints an issue slip as a bill of delivery, using only the shared fields without the order date
 * or number.
 */
using Velsara.Print.Models.Documents;
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.Models
{
    public class RalsaLioPrintableIssueSlipBillOfDelivery : RalsaLioPrintableIssueSlipBase<PrintableIssueSlipBillOfDelivery>
    {
        public RalsaLioPrintableIssueSlipBillOfDelivery(IssueSlip document, Settings settings) : base(document, settings)
        {
        }
    }
}
