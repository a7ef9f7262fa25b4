/*
 * Removes all of a stock item's warehouse-category links in one statement; LIKE without wildcards
 * compares the GUID text case-insensitively.
 */
using System;
using ralsaLio.Models;

namespace ralsaLio.Repositories
{
    public class StockItemToWarehouseCategoryRepository : RepositoryBase<StockItemToWarehouseCategory>
    {
        public void DeleteWarehouseCategoriesOfStockItem(Guid stockItemId)
        {
            Connection.Execute($"DELETE FROM {nameof(StockItemToWarehouseCategory)} WHERE {nameof(StockItemToWarehouseCategory.StockItemId)} LIKE '{stockItemId}';");
        }
    }
}
