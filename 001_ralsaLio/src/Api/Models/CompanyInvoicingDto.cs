namespace ralsaLio.Api.Models
{
    using System;

    /// <summary>
    /// Invoicing settings of the company, with the default payment types for sale vouchers and for
    /// the other agendas.
    /// </summary>
    public class CompanyInvoicingDto
    {
        public string Register { get; set; }

        public bool PayVAT { get; set; }

        public int RateVAT { get; set; }

        public string SaleVoucherText { get; set; }

        public bool IsDocumentItemsGroupingAllowed { get; set; }

        public bool InvAllowPrintItemTemplateChild { get; set; }

        public bool IsCentreUsed { get; set; }

        public bool IsActivityUsed { get; set; }

        public Guid DefaultPaymentTypeGuid { get; set; }

        public Guid DefaultPaymentTypeForSaleVoucherGuid { get; set; }
    }
}
