/*
 * Stores the links between stock items and selling prices: it reads them by stock item or by a
 * stock item and selling price pair, and writes them one at a time. Each write is an insert or an
 * update, depending on whether a row with the same Id already exists. The index whose name
 * contains the stock item column is looked up in sqlite_master and cached. DropStockItemIdIndex
 * reads that cache before removing the index, so a later CreateStockItemIdIndex can rebuild it
 * from the saved CREATE statement.
 */
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Migration.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class StockItemSellingPriceRepository : CompanyDatabaseRepositoryBase<StockItemSellingPrice>
    {
        /// <summary>
        /// Once an index is found, the lookup result is kept here. While no index matches, it stays
        /// null and each access queries again, because ?? only stores a result that is not null.
        /// </summary>
        private DatabaseIndexInfo stockItemIdIndexInfo;
        private DatabaseIndexInfo StockItemIdIndexInfo
        {
            get
            {
                return stockItemIdIndexInfo ?? (stockItemIdIndexInfo = GetStockItemIdIndexInfo());
            }
        }

        [InjectionConstructor]
        public StockItemSellingPriceRepository()
        { }

        public StockItemSellingPriceRepository(DatabaseConnection connection)
            : base(connection) { }

        DatabaseIndexInfo GetStockItemIdIndexInfo()
        {
            // Only indexes with stored SQL are listed, since automatic indexes have null sql. Find
            // returns the first one whose name contains the stock item column name, or null if
            // there is none.
            return Connection.Query<DatabaseIndexInfo>($"SELECT name, sql FROM sqlite_master WHERE tbl_name = '{Constants.Entity.Tables.StockItemSellingPrices}' AND type = 'index' and sql is not null").Find(x => x.Name.Contains(Constants.Entity.Columns.StockItemId));
        }

        public StockItemSellingPrice GetStockItemSellingPrice(Guid stockItemId, Guid sellingPriceId, CancellationToken token = default)
        {
            // Cancellation is checked only once, before the query runs.
            token.ThrowIfCancellationRequested();

            return Connection.Find<StockItemSellingPrice>(i => i.StockItemId == stockItemId && i.SellingPriceId == sellingPriceId);
        }

        public void InsertOrUpdateAll(IEnumerable<StockItemSellingPrice> stockItemSellingPrices)
        {
            foreach (var stockItemSellingPrice in stockItemSellingPrices)
            {
                // Each item costs one query by Id, followed by either Insert or Update.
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

        public List<StockItemSellingPrice> GetSellingPricesForStockItem(Guid stockItemId)
        {
            return GetQuery().Where(i => i.StockItemId == stockItemId).ToList();
        }

        public void DeleteSellingPricesOfStockItem(Guid stockItemId)
        {
            // Removes every price link of the stock item in one statement, without loading the
            // rows.
            Connection.Execute($"DELETE FROM {Constants.Entity.Tables.StockItemSellingPrices} WHERE {Constants.Entity.Columns.StockItemId} LIKE '{stockItemId}';");
        }

        public void CreateStockItemIdIndex()
        {
            if (StockItemIdIndexInfo != null)
            {
                // Runs again the CREATE INDEX text that was captured from sqlite_master.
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
