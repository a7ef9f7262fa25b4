/*
 * Exposes a settable nullable PaymentType, so the payment type may be unset.
 */
using ralsaLio.Constants;

namespace ralsaLio.Models.Documents
{
    public interface IPaymentTypeSupport
    {
        PaymentType? PaymentType { get; set; }
    }
}
