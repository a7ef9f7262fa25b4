/*
 * Holds invoice totals as decimals: price and VAT sums from items, split into liquidation and
 * non-liquidation parts, sums from rates, and an optional rounding.
 */
namespace Velsara.Pdf.PDF
{
    using Velsara.Pdf.Constants;
    using Velsara.Pdf.Model;

    public class PdfInvoiceSumData
    {
        public PdfInvoiceSumData()
        {
        }

        public decimal SumNotLiquidationPriceFromItems { get; set; }

        public decimal SumNotLiquidationVatFromItems { get; set; }

        public decimal SumLiquidationPriceFromItems { get; set; }

        public decimal SumLiquidationVatFromItems { get; set; }

        public decimal SumPriceFromRates { get; set; }

        public decimal SumVatFromRates { get; set; }

        /// <summary>
        /// Being nullable, this lets "no rounding" be told apart from a rounding of zero.
        /// </summary>
        public decimal? Rounding { get; set; }
    }
}
