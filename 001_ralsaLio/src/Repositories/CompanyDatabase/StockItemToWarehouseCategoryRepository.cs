/*
 * Removes every warehouse category link of one stock item with one DELETE statement. All other
 * data access is inherited from the company database repository base.
 */
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using System;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class StockItemToWarehouseCategoryRepository : CompanyDatabaseRepositoryBase<StockItemToWarehouseCategory>
    {
        public void DeleteWarehouseCategoriesOfStockItem(Guid stockItemId)
        {
            Connection.Execute($"DELETE FROM {Constants.Entity.Tables.StockItemToWarehouseCategories} WHERE {Constants.Entity.Columns.StockItemId} LIKE '{stockItemId}';");
        }
    }
}
