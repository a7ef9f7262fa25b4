/*
 * Shared base for issue-slip print models that fixes the document and item types and finds the
 * payment method through PaymentMethodService.
 */
using Velsara.Print.Models.Documents;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Providers;
using ralsaLio.Services;

namespace ralsaLio.Models
{
    public abstract class
        RalsaLioPrintableIssueSlipBase<TPrintableIssueSlip> : RalsaLioPrintableDocumentBase<IssueSlip, IssueSlipItem,
            TPrintableIssueSlip>
        where TPrintableIssueSlip : PrintableDocument, new()
    {
        protected RalsaLioPrintableIssueSlipBase(IssueSlip document, Settings settings) : base(document, settings)
        {
        }

        /// <summary>
        /// Resolves the service on every call and looks the method up by the slip's payment
        /// identifier; it runs from the base constructor.
        /// </summary>
        protected override PaymentMethod GetPaymentMethodForPrint(IssueSlip document)
        {
            return ContainerProvider.Resolve<PaymentMethodService>().GetByPaymentIdentifier(document);
        }
    }
}
