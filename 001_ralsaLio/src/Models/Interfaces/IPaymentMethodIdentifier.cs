/*
 * Identifies a payment method by a Guid Id and an int PhId.
 */
using System;

namespace ralsaLio.Models.Interfaces
{
    public interface IPaymentMethodIdentifier
    {
        Guid Id { get; set; }
        int PhId { get; set; }
    }
}
