/*
 * Raw VAT data for the VAT report: prices and VAT amounts for three rate levels, the overall
 * price, a rounding amount and the document type.
 */
using Velsara.Common.Constants.Enums;

namespace ralsaLio.Models.GridRows.GridRowEntities
{
    public class VatReportGridRowEntity : ReportGridRowEntityBase
    {
        public decimal PriceHigh { get; set; }

        public decimal PriceLow { get; set; }

        public decimal PriceThird { get; set; }

        public decimal Price { get; set; }

        public decimal RoundingAmount { get; set; }

        public decimal PriceHighVat { get; set; }

        public decimal PriceLowVat { get; set; }

        public decimal PriceThirdVat { get; set; }

        public DocumentTypeEnum DocumentType { get; set; }
    }
}
