using ralsaLio.Models.Documents.SaleVoucher;

namespace ralsaLio.Models.Extensions
{
    public static class CalculableItemExtensions
    {
        /// <summary>
        /// Sets calculable item properties from StockItem 
        /// </summary>
        /// <param name="calculableItem"></param>
        /// <param name="stockItem"></param>
        public static void SetCalculablePropsFromStockItem(this ICalculableItem calculableItem, StockItem stockItem)
        {
            calculableItem.DiscountPercentage = stockItem.DiscountPercentage;
            calculableItem.VatRate = stockItem.VatRate;
            calculableItem.IsVatIncluded = stockItem.IsVatIncluded;

            calculableItem.Quantity = stockItem.Quantity;
            calculableItem.UnitPrice = stockItem.UnitPrice;

            // Price and Vat are taken as stored, so they match the copied quantity and unit price
            // only if the stock item's own values already did.
            calculableItem.Price = stockItem.Price;
            calculableItem.Vat = stockItem.Vat;
        }
    }
}
