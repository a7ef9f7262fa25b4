/*
 * Reads warehouse categories and skips rows whose PhId is 0, ordered by Sequence and then PhId.
 * GetAll filters the inherited query in LINQ. GetWarehouseCategoriesOfStockItem joins the link
 * table in raw SQL and returns only the category names.
 */
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class WarehouseCategoryRepository : PhSyncRepositoryBase<WarehouseCategory>
    {
        [InjectionConstructor]
        public WarehouseCategoryRepository()
        { }

        public WarehouseCategoryRepository(DatabaseConnection connection)
            : base(connection)
        { }

        public List<WarehouseCategory> GetAll()
        {
            // The PhId filter and the Sequence, PhId order match the raw SQL below, so both
            // methods list categories in the same order.
            return GetQuery(DeletedRecord.Without).Where(i => i.PhId != 0).OrderBy(i => i.Sequence).ThenBy(i => i.PhId).ToList();
        }

        public List<StringHolder> GetWarehouseCategoriesOfStockItem(Guid stockItemId)
        {
            // Each row's category name is returned under the alias String, so it maps onto
            // StringHolder.
            var query = "SELECT WarehouseCategory.Name AS String FROM StockItemToWarehouseCategory " +
                            "LEFT JOIN WarehouseCategory ON StockItemToWarehouseCategory.WarehouseCategoryId = WarehouseCategory.Id " +
                            $"WHERE {Constants.Entity.Tables.StockItemToWarehouseCategories}.{Constants.Entity.Columns.StockItemId} LIKE '{stockItemId}' AND {Constants.Entity.Columns.PhId} != 0 " +
                            "ORDER BY Sequence, PhId;";

            return Connection.Query<StringHolder>(query);
        }
    }
}
