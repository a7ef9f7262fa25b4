/*
 * Holds the totals of tax base, VAT and amount for one VAT rate.
 */
namespace ralsaLio.Utils.Calculations
{
    public class SumOfAmounts
    {
        public decimal TaxBase { get; set; }
        public int VatRate { get; set; }
        public decimal Vat { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
