namespace Velsara.Common.Models
{
    /// <summary>
    /// One stock item's line in the items report.
    /// </summary>
    public class SaleByStockItem
    {
        public string Name { get; set; }

        public decimal Quantity { get; set; }

        public string UnitOfMeasurement { get; set; }

        public decimal Price { get; set; }

        public decimal TotalPrice { get; set; }
    }
}
