/*
 * Item pricing fields: discount, VAT rate, VAT-included flag, quantity, unit price, settable Price
 * and Vat, read-only PriceWithVat.
 */
namespace ralsaLio.Models
{
    public interface ICalculableItem
    {
        decimal DiscountPercentage { get; set; }
        int VatRate { get; set; }
        bool IsVatIncluded { get; set; }
        decimal Quantity { get; set; }
        decimal UnitPrice { get; set; }
        decimal Price { get; set; }
        decimal Vat { get; set; }
        decimal PriceWithVat { get; }
    }
}
