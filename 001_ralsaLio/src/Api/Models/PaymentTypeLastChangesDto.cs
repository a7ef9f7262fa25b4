namespace ralsaLio.Api.Models
{
    using System;

    /// <summary>
    /// When the payment types last changed on the server; null when they never did.
    /// </summary>
    public class PaymentTypeLastChangesDto
    {
        public DateTimeOffset? PaymentType { get; set; }
    }
}
