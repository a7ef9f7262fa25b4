namespace ralsaLio.Api.Models
{
    using System;

    /// <summary>
    /// A payment type of the company. GeneralPaymentTypeCode names the kind of payment (cash,
    /// card ...); PohodaId is null for a type that the accounting program does not know.
    /// </summary>
    public class PaymentMethodDto : IEntityDto
    {
        public Guid Guid { get; set; }

        public int? PohodaId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string GeneralPaymentTypeCode { get; set; }

        public bool IsUsedInSaleVoucher { get; set; }

        public bool IsUsedInOtherAgendas { get; set; }

        public bool? IsIncludedInEet { get; set; }

        public decimal? TicketValue { get; set; }
    }
}
