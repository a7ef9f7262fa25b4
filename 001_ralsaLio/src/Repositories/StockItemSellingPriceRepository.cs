/*
 * Reads and writes the price that each stock item has in each price list. It can also drop and
 * later recreate the StockItemId index from that index's own CREATE statement, read from
 * sqlite_master.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ralsaLio.Migration.Metadata;
using ralsaLio.Models;
using ralsaLio.Utils;
using SQLite;
using Unity;

namespace ralsaLio.Repositories
{
    public class StockItemSellingPriceRepository : RepositoryBase<StockItemSellingPrice>
    {
        /// <summary>
        /// Cache for StockItemIdIndexInfo. A null lookup result is not cached, so the next access
        /// queries sqlite_master again.
        /// </summary>
        private DatabaseIndexInfo stockItemIdIndexInfo;

        /// <summary>
        /// The index SQL must be read while the index still exists. If DropStockItemIdIndex is the
        /// first access on this instance, the info is cached before the drop, so a later
        /// CreateStockItemIdIndex can run the same SQL.
        /// </summary>
        private DatabaseIndexInfo StockItemIdIndexInfo
        {
            get
            {
                return stockItemIdIndexInfo ?? (stockItemIdIndexInfo = GetStockItemIdIndexInfo());
            }
        }

        [InjectionConstructor]
        public StockItemSellingPriceRepository()
        {
        }

        public StockItemSellingPriceRepository(DatabaseConnection connection)
            : base(connection)
        {
        }

        private DatabaseIndexInfo GetStockItemIdIndexInfo()
        {
            // "sql is not null" leaves out SQLite's automatic indexes, which have no CREATE
            // statement. The first remaining index whose name contains "StockItemId" is taken, or
            // null if there is none.
            var indexInfo = Connection.Query<DatabaseIndexInfo>($"SELECT name, sql FROM sqlite_master WHERE tbl_name = '{nameof(StockItemSellingPrice)}' AND type = 'index' and sql is not null");
            return indexInfo.Find(x => x.Name.Contains(nameof(StockItemSellingPrice.StockItemId)));
        }

        public StockItemSellingPrice GetStockItemSellingPrice(Guid stockItemId, Guid sellingPriceId, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();

            // Returns the price row for this item and price list, or null when there is none.
            return Connection.Find<StockItemSellingPrice>(i =>
                i.StockItemId == stockItemId && i.SellingPriceId == sellingPriceId);
        }

        /// <summary>
        /// Each entry costs one lookup by Id, then an insert or an update. The calls do not share a
        /// transaction, and when an Id appears twice the first entry is inserted and the second
        /// updates it.
        /// </summary>
        public void InsertOrUpdateAll(IEnumerable<StockItemSellingPrice> stockItemSellingPrices)
        {
            foreach (StockItemSellingPrice stockItemSellingPrice in stockItemSellingPrices)
            {
                if (GetQuery().FirstOrDefault(e => e.Id == stockItemSellingPrice.Id) == null)
                {
                    Insert(stockItemSellingPrice);
                }
                else
                {
                    Update(stockItemSellingPrice);
                }
            }
        }

        public IEnumerable<StockItemSellingPrice> GetStockItemsSellingPrices(Guid sellingPriceId)
        {
            return GetQuery().Where(i => i.SellingPriceId == sellingPriceId);
        }

        public IEnumerable<StockItemSellingPrice> GetSellingPricesForStockItem(Guid stockItemId)
        {
            // Unlike GetStockItemsSellingPrices, the result is turned into a list before it is
            // returned.
            return GetQuery().Where(i => i.StockItemId == stockItemId).ToList();
        }

        public void DeleteSellingPricesOfStockItem(Guid stockItemId)
        {
            // The GUID pattern has no wildcard, so LIKE acts as a case-insensitive equality on the
            // StockItemId text.
            Connection.Execute($"DELETE FROM {nameof(StockItemSellingPrice)} WHERE {nameof(StockItemSellingPrice.StockItemId)} LIKE '{stockItemId}';");
        }

        public void CreateStockItemIdIndex()
        {
            if (StockItemIdIndexInfo != null)
            {
                Connection.Execute(StockItemIdIndexInfo.Sql);
            }
        }

        public void DropStockItemIdIndex()
        {
            if (StockItemIdIndexInfo != null)
            {
                Connection.DropIndex(StockItemIdIndexInfo.Name);
            }
        }
    }
}
