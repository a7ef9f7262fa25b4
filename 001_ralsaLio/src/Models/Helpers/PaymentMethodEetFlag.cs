/*
 * Payment method identity, Id and PhId, together with a nullable EET flag.
 */
using ralsaLio.Models.Interfaces;
using System;

namespace ralsaLio.Models.Helpers
{
    public class PaymentMethodEetFlag : IPaymentMethodEetFlag, IPaymentMethodIdentifier
    {
        public Guid Id { get; set; }

        public int PhId { get; set; }

        public bool? Eet { get; set; }
    }
}
