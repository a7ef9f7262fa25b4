/*
 * Rounding settings: document and VAT rounding types, a calculate-VAT flag and the rounding
 * amount.
 */
using ralsaLio.Constants;

namespace ralsaLio.Models
{
    public interface IRoundable
    {
        RoundingDocumentType RoundingDocument { get; set; }
        RoundingVatType RoundingVat { get; set; }
        bool CalculateVat { get; set; }
        decimal RoundingAmount { get; set; }
    }
}
