/*
 * Refers to a payment method by a nullable Guid and a nullable int identifier.
 */
using System;

namespace ralsaLio.Models.Interfaces
{
    public interface IPaymentIdentifier
    {
        Guid? PaymentMethodId { get; set; }
        int? PaymentMethodPhId { get; set; }
    }
}
