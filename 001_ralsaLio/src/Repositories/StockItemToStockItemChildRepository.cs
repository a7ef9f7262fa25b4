/*
 * Reads and removes the child-link rows of a parent stock item. GetAllStockItemChildren returns
 * the link rows' own Ids, not the child items' Ids.
 */
using System;
using System.Collections.Generic;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;

namespace ralsaLio.Repositories
{
    public class StockItemToStockItemChildRepository : RepositoryBase<StockItemToStockItemChild>
    {
        public IEnumerable<GuidHolder> GetAllStockItemChildren(Guid stockItemGuid)
        {
            var query = $"SELECT {nameof(StockItemToStockItemChild.Id)} AS {nameof(GuidHolder.Guid)} FROM {nameof(StockItemToStockItemChild)} WHERE {nameof(StockItemToStockItemChild.StockItemId)} = '{stockItemGuid}';";
            return Connection.Query<GuidHolder>(query);
        }

        /// <summary>
        /// Removes every child link of the parent. The child items themselves stay.
        /// </summary>
        public void DeleteAll(Guid stockItemGuid)
        {
            var query = $"DELETE FROM {nameof(StockItemToStockItemChild)} WHERE {nameof(StockItemToStockItemChild.StockItemId)}='{stockItemGuid}'";
            Connection.Execute(query);
        }
    }
}
