/*
 * Price and VAT pair from item recalculation; Price holds the tax base.
 */
namespace ralsaLio.Utils.Calculations
{
    public class PriceAndVatValues
    {
        public decimal Price { get; set; }
        public decimal VAT { get; set; }
    }
}
