/*
 * Plain ICalculableItem holding discount, VAT rate and price values; only PriceWithVat is
 * computed, as Price plus Vat, so 100 and 21 give 121.
 */
namespace ralsaLio.Models
{
    public class CalculableItem : ICalculableItem
    {
        public decimal DiscountPercentage { get; set; }
        public int VatRate { get; set; }
        public bool IsVatIncluded { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal Price { get; set; }
        public decimal Vat { get; set; }
        public decimal PriceWithVat => Price + Vat;
    }
}
