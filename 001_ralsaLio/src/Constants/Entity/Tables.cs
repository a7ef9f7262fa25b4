namespace ralsaLio.Constants.Entity
{
    /// <summary>
    /// Table names used in hand-written SQL; each value is the name the table class is stored
    /// under.
    /// </summary>
    public static class Tables
    {
        public const string StockItem = "StockItem";
        public const string StockItemSellingPrices = "StockItemSellingPrice";
        public const string StockItemToStockItemChild = "StockItemToStockItemChild";
        public const string StockItemToWarehouseCategories = "StockItemToWarehouseCategory";
        public const string SynchronizationHistory = "SynchronizationHistory";
        public const string WarehouseDivision = "WarehouseDivision";
    }
}
