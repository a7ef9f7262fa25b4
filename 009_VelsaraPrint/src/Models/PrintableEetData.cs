/*
 * Carries the EET values printed by the accountable document manager, which skips null or empty
 * members, except IsSimplifiedSaleMode, which always selects a sale mode text.
 */
using System;

namespace Velsara.Print.Models
{
    public class PrintableEetData
    {
        public int? BusinessPremisesId { get; set; }
        public string CashRegisterId { get; set; }
        public bool IsSimplifiedSaleMode { get; set; }
        public string TaxPayerSignatureCode { get; set; }
        public string FiscalIdentificationCode { get; set; }
        public string TaxPayerSecurityCode { get; set; }
        public DateTime? SaleDate { get; set; }
        public DateTimeOffset? SendingDate { get; set; }
    }
}
