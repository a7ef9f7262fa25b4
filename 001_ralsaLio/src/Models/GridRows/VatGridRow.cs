/*
 * One VAT rate line: the rate, the price without VAT and the VAT amount.
 */
namespace ralsaLio.Models.GridRows
{
    public class VatGridRow : GridRowBase
    {
        public int VatRate { get; set; }

        public decimal PriceWithoutVat { get; set; }

        public decimal Vat { get; set; }
    }
}
