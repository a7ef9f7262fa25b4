/*
 * Reads and deletes the child link rows of one stock item by running raw SQL on the stock item to
 * child table, filtered on the stock item id column.
 */
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using System;
using System.Collections.Generic;
using ralsaLio.Constants;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class StockItemToStockItemChildRepository : CompanyDatabaseRepositoryBase<StockItemToStockItemChild>
    {
        public IEnumerable<GuidHolder> GetAllStockItemChildren(Guid stockItemGuid)
        {
            // The Id column is renamed to the GuidHolder alias so the rows map onto GuidHolder.
            // The ids returned belong to the link rows themselves, not to the child stock items.
            string childrenQuery = $"SELECT {Constants.Entity.Columns.Id} AS {GuidHolder.GuidAlias} FROM {Constants.Entity.Tables.StockItemToStockItemChild} WHERE {Constants.Entity.Columns.StockItemId} = '{stockItemGuid}';";
            return Connection.Query<GuidHolder>(childrenQuery);
        }

        public void DeleteAll(Guid stockItemGuid)
        {
            string deleteAllChilds = $"DELETE FROM {Constants.Entity.Tables.StockItemToStockItemChild} WHERE {Constants.Entity.Columns.StockItemId}='{stockItemGuid}'";
            Connection.Execute(deleteAllChilds);
        }
    }
}
