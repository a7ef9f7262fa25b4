using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Utils.Calculations;
using System.Linq;

namespace ralsaLio.Models.Extensions
{
    public static class StockItemExtensions
    {
        /// <summary>
        /// Converts stock item to document item
        /// </summary>
        /// <param name="stockItem"></param>
        /// <returns></returns>
        public static DocumentItem ToDocumentItem(this StockItem stockItem)
        {
            var item = new DocumentItem();

            // Calculable values are copied as stored; the document item is not recalculated here.
            item.SetCalculablePropsFromStockItem(stockItem);
            
            item.Text = stockItem.Name;
            item.Code = stockItem.Code;

            item.ItemTemplateId = stockItem.Id;
            item.ItemTemplateType = stockItem.Type;
            item.UnitOfMeasurement = stockItem.UnitOfMeasurement;

            // Marks the line as coming from stock, in contrast to free-text lines.
            item.IsStockItem = true;
            item.AdditionalText = stockItem.AdditionalText;
            item.SetEetItemType(stockItem.EetItemType);
            return item;
        }

        /// <summary>
        /// Converts stock item to calculable item
        /// </summary>
        public static CalculableItem ToCalculableItem(this StockItem stockItem, DocumentCalculationService calculationService)
        {
            var calculableItem = new CalculableItem();
            calculableItem.SetCalculablePropsFromStockItem(stockItem);
            
            return calculationService.RecalculateCalculableItem(calculableItem);
        }

        /// <summary>
        /// Vraci true pokud EAN obsahuje zadane hodnoty na danych indexech pro vazene zbozi
        /// </summary>
        /// <param name="stockItem"></param>
        /// <returns></returns>
        public static bool HasWeightEan(this StockItem stockItem)
        {
            // Checks the characters at positions 6 and 7, counted from zero. A null or shorter EAN
            // gives '\0' and so returns false.
            if (stockItem.Ean?.ElementAtOrDefault(6) == 'x' && stockItem.Ean?.ElementAtOrDefault(7) == 'H')
            {
                return true;
            }
            return false;
        }
    }
}
