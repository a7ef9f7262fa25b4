/*
 * Reads and writes stock items in a SQLite company database through the inherited connection and
 * the base query that filters soft-deleted rows. The list queries (search, tiles, grid) build raw
 * SQL from small fragment helpers, in the order select, from, join, where, order by, paging. Each
 * then runs inside one transaction that creates a temporary table of reserved quantities, fills it
 * from delayed document items, executes the query and drops the table again. Price-list variants
 * LEFT JOIN one price list's rows and fall back to the item's own unit price through IFNULL. Set
 * children and tied items are read and deleted through their relation tables in the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.QueryParams;
using ralsaLio.Models.TempTables;
using ralsaLio.Providers;
using ralsaLio.Utils;
using SQLite;
using Velsara.Common.Extensions;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    /// <summary>
    /// Fragment helpers return pieces that already start with the separator they need: a space
    /// before FROM, JOIN, WHERE and ORDER BY, and a comma before extra columns. That lets callers
    /// join them with plain concatenation, always starting with
    /// CreateBasicStockItemSelectExpression.
    /// </summary>
    public class StockItemRepository : PhSyncRepositoryBase<StockItem>
    {
        /// <summary>
        /// Create and drop must use the same name, because dropping looks the index up only by this
        /// name.
        /// </summary>
        private const string PhIdIndexName = "StockItem_PhId_Index";
        
        /// <summary>
        /// Unity uses this constructor when it resolves the repository, because of
        /// InjectionConstructor; the other overload takes an explicit connection.
        /// </summary>
        [InjectionConstructor]
        public StockItemRepository()
        {
        }

        public StockItemRepository(DatabaseConnection connection)
            :
            base(connection)
        {
        }

        /// <summary>
        /// A null filter returns every non-deleted item; otherwise the filter is applied on top of
        /// the deleted-row exclusion, so deleted items can never be returned.
        /// </summary>
        public IEnumerable<StockItem> GetAll(Expression<Func<StockItem, bool>> filter = null)
        {
            return filter == null ? GetQuery(DeletedRecord.Without).AsEnumerable() : GetQuery(DeletedRecord.Without).Where(filter).AsEnumerable();
        }

        public int GetUsableStockItemsCount()
        {
            // Counts the same rows that GetBasicStockItemWhereExpression lets through in the SQL
            // list queries: not deleted and HasSales set.
            return GetQuery(DeletedRecord.Without).Count(x => x.HasSales);
        }

        /// <summary>
        /// ReservedQuantity is read from ReservedQuantityTempTable, so every query using this list
        /// must also append the reserved-quantity join and run through
        /// ExecuteWithReservedQuantityTempTable. UnitPrice is not in the list; each caller appends
        /// its own price column.
        /// </summary>
        private static string CreateBasicStockItemSelectExpression()
        {
            return
                "SELECT StockItem.Id"
                    + ",StockItem.Name"
                    + ",StockItem.Quantity"
                    + ",StockItem.PhReservedQuantity"
                    + ",ReservedQuantityTempTable.ReservedQuantity"
                    + ",StockItem.ReclamationQuantity"
                    + ",StockItem.ServicedQuantity"
                    + ",StockItem.Type"
                    + ",StockItem.EanNormalized"
                    + ",StockItem.CodeNormalized"
                    + ",StockItem.PluString"
                    + ",StockItem.NameNormalized"
                    + ",StockItem.UnitOfMeasurement"
                    + ",StockItem.WarehouseDivisionId"
                    + ",StockItem.IsDeleted";
        }

        private static string GetStockItemSellingPriceSelectExpression()
        {
            // The IFNULL yields the price-list amount when the selling-price join found a row, and
            // StockItem.UnitPrice when it did not. It therefore needs
            // GetStockItemSellingPriceJoinExpression(Guid) in the same statement.
            return ", IFNULL(StockItemSellingPrice.Amount, StockItem.UnitPrice) as UnitPrice";
        }

        string GetReservedQuantityTempTableJoinExpression()
        {
            // A LEFT JOIN keeps items that have no delayed document lines; their ReservedQuantity
            // comes back null rather than the item being dropped.
            return " LEFT JOIN ReservedQuantityTempTable ON StockItem.Id = ReservedQuantityTempTable.StockItemId";
        }

        string GetWarehouseDivisionTopCodeTempTableJoinExpression()
        {
            // Only the grid query uses this join, and the table must already exist when the
            // statement runs. GetStockItemSimplesForGrid ensures this by calling
            // CreateAndFillTempTableWithTopWarehouseCodes first.
            return " LEFT JOIN WarehouseDivisionTopCodeTempTable ON StockItem.WarehouseDivisionId = WarehouseDivisionTopCodeTempTable.Id";
        }

        private static string GetStockItemSellingPriceJoinExpression()
        {
            // Used only through the Guid overload, which appends the price-list condition to this
            // ON clause.
            return " LEFT JOIN StockItemSellingPrice ON StockItem.Id = StockItemSellingPrice.StockItemId";
        }

        /// <summary>
        /// Only the row of this price list is joined, so items without one keep a null row and
        /// fall back to StockItem.UnitPrice in the select.
        /// </summary>
        private static string GetStockItemSellingPriceJoinExpression(Guid sellingPriceGuid)
        {
            // LIKE without wildcards compares the whole text, ignoring ASCII letter case in
            // SQLite. The Guid is written in its default lowercase, hyphenated form.
            return GetStockItemSellingPriceJoinExpression() + string.Format(@" AND {0}.{1} LIKE '{2}'", nameof(StockItemSellingPrice), nameof(StockItemSellingPrice.SellingPriceId),
                                 sellingPriceGuid);
        }

        static string GetBasicStockItemWhereExpression()
        {
            // Callers append further conditions after this with AND, or with an AND-opened,
            // OR-joined group in the search.
            return " WHERE StockItem.IsDeleted = 0 AND StockItem.HasSales = 1";
        }

        private static string GetStockItemOrderByExpression()
        {
            return " ORDER BY StockItem.NameNormalized";
        }

        private static string GetStockItemOrderByExpression(StockItemSimpleLoadQueryParams queryParams)
        {
            // Only the grid uses this overload; the column and direction come from the query
            // parameters instead of the fixed name order.
            return " ORDER BY " + queryParams.Order.GetSqlOrderBy(queryParams);
        }

        private static string GetStockItemFromExpression()
        {
            return " FROM StockItem";
        }

        /// <summary>
        /// Each non-empty criterion adds one LIKE condition. With FilterByAll the conditions are
        /// joined with OR inside one bracket; without it, each is ANDed onto the base filter. All
        /// six parameters are bound by name whether or not their condition made it into the SQL.
        /// </summary>
        public IEnumerable<StockItemSimple> SearchStockItems(StockItemSimpleSearchQueryParams queryParams, CancellationToken token = default(CancellationToken))
        {
            // Every pattern wraps the input in % so it matches anywhere in the column, for example
            // UnitPrice "12" gives "%12%".
            var unitPriceLike = $"%{queryParams.UnitPrice}%";
            var codeNormalizedLike = $"%{queryParams.CodeNormalized}%";
            var eanLike = $"%{queryParams.EanNormalized}%";
            // Stays empty unless the weight-EAN branch below sets it.
            var weigthEanLike = string.Empty;
            var nameNormalizedLike = $"%{queryParams.NameNormalized}%";
            var pluStringName = $"%{queryParams.PluString}%";

            // Example with FilterByAll, code "AB" and name "x": " AND ( StockItem.CodeNormalized
            // LIKE … OR StockItem.NameNormalized LIKE … )". Without FilterByAll the same input
            // gives " AND … AND …", and last stays empty.
            var first = queryParams.FilterByAll ? "AND (" : "AND";
            var other = queryParams.FilterByAll ? "OR" : "AND";
            var last = queryParams.FilterByAll ? ")" : string.Empty;

            var selectExpression = CreateBasicStockItemSelectExpression();
            var fromExpression = GetStockItemFromExpression();
            var joinExpression = GetReservedQuantityTempTableJoinExpression();
            var whereExpression = GetBasicStockItemWhereExpression();
            if (!queryParams.UnitPrice.IsNullOrWhiteSpace())
            {
                if (queryParams.SellingPriceGuid.HasValue)
                {
                    selectExpression += GetStockItemSellingPriceSelectExpression();
                    // The filter uses the same IFNULL expression as the selected column, so the
                    // match is made on the price actually returned for the chosen price list.
                    whereExpression += $" {first} IFNULL(StockItemSellingPrice.Amount, StockItem.UnitPrice) LIKE @unitPriceLike";
                    first = other;

                    // This selling-price join goes after the reserved-quantity join, keeping all
                    // joins ahead of the WHERE text built separately.
                    joinExpression += GetStockItemSellingPriceJoinExpression(queryParams.SellingPriceGuid.Value);
                }
                else
                {
                    // Without a price list the base price is both selected and filtered.
                    selectExpression += ",StockItem.UnitPrice as UnitPrice";
                    whereExpression += $" {first} StockItem.UnitPrice LIKE @unitPriceLike";
                    first = other;
                }
            }
            else
            {
                // With no price filter but a price list, the price still comes from the list; with
                // neither, no UnitPrice column is added here.
                if (queryParams.SellingPriceGuid.HasValue)
                {
                    selectExpression += GetStockItemSellingPriceSelectExpression();
                    joinExpression += GetStockItemSellingPriceJoinExpression(queryParams.SellingPriceGuid.Value);
                }
            }

            if (!queryParams.CodeNormalized.IsNullOrWhiteSpace())
            {
                whereExpression += $" {first} StockItem.CodeNormalized LIKE @codeNormalizedLikeName";
                first = other;
            }

            if (!queryParams.EanNormalized.IsNullOrWhiteSpace())
            {
                var eanExpression = "StockItem.EanNormalized LIKE @eanLike";
                // For a 13-character EAN with weight EANs enabled, the first six characters plus %
                // also match items flagged IsWeightEan. For example "2012345001234" gives
                // "201234%".
                if (CompanyCacheProvider.Settings.IsWeightEanUsed && queryParams.EanNormalized.Length == 13)
                {
                    weigthEanLike = queryParams.EanNormalized.Substring(0, 6) + "%";
                    // The OR is wrapped in brackets when appended below so that it cannot escape
                    // the surrounding AND chain.
                    eanExpression +=
                        " OR (StockItem.EanNormalized LIKE @weigthEanLike AND StockItem.IsWeightEan = 1)";
                }

                // This and the later filters use first and then switch it to other. With
                // FilterByAll the closing bracket from last is appended once after all filters,
                // only when a group was opened.
                whereExpression += $" {first} ({eanExpression})";
                first = other;
            }

            if (!queryParams.NameNormalized.IsNullOrWhiteSpace())
            {
                whereExpression += $" {first} StockItem.NameNormalized LIKE @nameNormalizedLike";
                first = other;
            }

            if (!queryParams.PluString.IsNullOrWhiteSpace())
            {
                whereExpression += $" {first} StockItem.PluString LIKE @pluStringName";
                first = other;
            }

            // Without FilterByAll, first and other are both "AND" from the start, so this is
            // always true, but last is empty and only a space is added. With FilterByAll it is
            // true only after at least one condition opened the bracket.
            if (first == other)
            {
                whereExpression += $" {last}";
            }

            var orderByExpression = GetStockItemOrderByExpression();

            // Cancellation is checked once here; after the command starts executing, the token is
            // no longer observed.
            token.ThrowIfCancellationRequested();

            // Paging from TakeSkipToSqlite must come last, after ORDER BY, so that pages follow
            // the name order.
            var sql = selectExpression + fromExpression + joinExpression + whereExpression + orderByExpression + queryParams.TakeSkipToSqlite();
            var command = Connection.CreateCommand(sql);

            command.Bind("@unitPriceLike", unitPriceLike);
            command.Bind("@codeNormalizedLikeName", codeNormalizedLike);
            command.Bind("@eanLike", eanLike);
            command.Bind("@weigthEanLike", weigthEanLike);
            command.Bind("@nameNormalizedLike", nameNormalizedLike);
            command.Bind("@pluStringName", pluStringName);

            // The outer call wraps everything in a transaction; the inner one creates, fills and
            // drops the temp table around the query.
            return ExecuteGetStockItemSimples(() => ExecuteWithReservedQuantityTempTable(command.ExecuteQuery<StockItemSimple>));
        }

        /// <summary>
        /// Tile listing filters by category and division instead of free text, always ordered by
        /// normalized name.
        /// </summary>
        public IEnumerable<StockItemSimple> GetStockItemSimplesForTiles(StockItemSimpleLoadQueryParams queryParams)
        {
            var selectExpression = CreateBasicStockItemSelectExpression();
            var fromExpression = GetStockItemFromExpression();
            var joinExpression = GetReservedQuantityTempTableJoinExpression();
            var whereExpression = GetBasicStockItemWhereExpression();

            if (queryParams.SellingPriceGuid.HasValue)
            {
                selectExpression += GetStockItemSellingPriceSelectExpression();
                joinExpression += GetStockItemSellingPriceJoinExpression(queryParams.SellingPriceGuid.Value);
            }
            else 
            {
                selectExpression += ",StockItem.UnitPrice";
            }

            if (queryParams.CategoryGuid.HasValue)
            {
                // The LEFT JOIN keeps uncategorized items with a null category id, which the
                // zero-category case below relies on.
                joinExpression += $" LEFT JOIN StockItemToWarehouseCategory ON StockItem.Id = StockItemToWarehouseCategory.StockItemId";
                var categoryFilter = string.Format(@"{0}.{1} LIKE '{2}'",  nameof(StockItemToWarehouseCategory), nameof(StockItemToWarehouseCategory.WarehouseCategoryId),
                                     queryParams.CategoryGuid);
                // When the requested category is the zero category, items with no category link
                // are included too, by the IS NULL alternative.
                if (queryParams.CategoryGuid.Value.Equals(queryParams.ZeroCategoryGuid))
                {
                    categoryFilter += $" OR StockItemToWarehouseCategory.WarehouseCategoryId IS NULL";
                }
                // The brackets keep the OR from the zero-category case inside this one AND
                // condition.
                whereExpression += $" AND ({categoryFilter})";
            }
            // A null or empty list adds no filter. Otherwise the ids are quoted and comma-joined,
            // so two ids give IN ('…','…').
            if (queryParams.DivisionGuidList?.Any() == true)
            {
                whereExpression += $" AND StockItem.WarehouseDivisionId IN ({queryParams.DivisionGuidList.Select(g => $"'{g}'").JoinStringsWith(",")})"; 
            }

            var orderByExpression = GetStockItemOrderByExpression();

            var sql = selectExpression + fromExpression + joinExpression + whereExpression + orderByExpression + queryParams.TakeSkipToSqlite();
            var command = Connection.CreateCommand(sql);

            return ExecuteGetStockItemSimples(() => ExecuteWithReservedQuantityTempTable(command.ExecuteQuery<StockItemSimple>));
        }

        public IEnumerable<StockItemSimple> GetStockItemSimplesForGrid(
            StockItemSimpleLoadQueryParams queryParams)
        {

            var selectExpression = CreateBasicStockItemSelectExpression();
            // The grid also needs the item code and the top warehouse-division code, which is read
            // from the division temp table joined below.
            selectExpression += ",StockItem.Code,StockItem.CodeNormalized" +
                                ",WarehouseDivisionTopCodeTempTable.TopCode AS WarehouseDivisionCode,WarehouseDivisionTopCodeTempTable.TopCodeNormalized AS WarehouseDivisionCodeNormalized";
            var fromExpression = GetStockItemFromExpression();
            var joinExpression = GetReservedQuantityTempTableJoinExpression() + GetWarehouseDivisionTopCodeTempTableJoinExpression();
            var whereExpression = GetBasicStockItemWhereExpression();

            if (queryParams.SellingPriceGuid.HasValue)
            {
                selectExpression += GetStockItemSellingPriceSelectExpression();
                joinExpression += GetStockItemSellingPriceJoinExpression(queryParams.SellingPriceGuid.Value);
            }
            else
            {
               selectExpression += ",StockItem.UnitPrice";
            }

            var orderByExpression = GetStockItemOrderByExpression(queryParams);

            var sql = selectExpression + fromExpression + joinExpression + whereExpression + orderByExpression + queryParams.TakeSkipToSqlite();
            var command = Connection.CreateCommand(sql);

            // Inside one transaction, the division top-code table is filled first and then the
            // reserved-quantity table, because the grid SQL joins both.
            return ExecuteGetStockItemSimples(() =>
                {
                    var warehouseDivisionRepository = ContainerProvider.Resolve<WarehouseDivisionRepository>();
                    warehouseDivisionRepository.CreateAndFillTempTableWithTopWarehouseCodes();
                    return ExecuteWithReservedQuantityTempTable(command.ExecuteQuery<StockItemSimple>);
                });
        }

        /// <summary>
        /// Runs the query function inside Connection.RunInTransaction so that the temp-table work
        /// and the query share one transaction. The result starts as an empty list and is replaced
        /// by whatever the function returns.
        /// </summary>
        private List<StockItemSimple> ExecuteGetStockItemSimples(Func<List<StockItemSimple>> getStockItemsFunc)
        {
            var result = new List<StockItemSimple>();
        Connection.RunInTransaction(
            () =>
            {
                result = getStockItemsFunc();
            });
            return result;
        }

        /// <summary>
        /// The try/finally drops the temp table even when creating, filling or querying throws, so
        /// the next call can create it again. ExecuteQuery returns a list, so the rows are fully
        /// read before the drop.
        /// </summary>
        private List<StockItemSimple> ExecuteWithReservedQuantityTempTable(Func<List<StockItemSimple>> getStockItemsFunc)
        {
            try
            {
                CreateReservedQuantityTempTable();
                FillReservedQuantityTempTable();

                return getStockItemsFunc();
            }
            finally
            {
                Connection.DropTableIfExists("ReservedQuantityTempTable");
            }
        }

        private void CreateReservedQuantityTempTable()
        {
            Connection.CreateTempTable<ReservedQuantityTempTable>();
        }

        private void FillReservedQuantityTempTable()
        {
            // One row per ItemTemplateId, summing its delayed document quantities; lines with no
            // template are skipped. For example, lines of 2 and 3 for the same template give a
            // ReservedQuantity of 5.
            var sql =
                $"INSERT INTO ReservedQuantityTempTable (Id,StockItemId,ReservedQuantity) SELECT {DatabaseConnection.GenerateRandomGuid()} AS Id,ItemTemplateId AS StockItemId,SUM(Quantity) AS ReservedQuantity FROM DelayedDocumentItem WHERE ItemTemplateId IS NOT NULL GROUP BY ItemTemplateId;";
            Connection.Execute(sql);
        }

        /// <summary>
        /// Returns a parent's non-deleted child items with the relation's quantity, under the name
        /// Quantity, alongside the child's own columns.
        /// </summary>
        public IEnumerable<StockItem> GetChildStockItemsWithSellingPrice(Guid parentStockItemId, Guid? sellingPriceId, bool isVatPayer, CancellationToken token = default(CancellationToken))
        {
            string stockItemTableName = nameof(StockItem);
            string stockItemToChildTableName = nameof(StockItemToStockItemChild);
            string stockItemSellingPriceTableName = nameof(StockItemChildSellingPrice);
            string sellingPriceTableName = nameof(SellingPrice);

            string selectExpression = $"SELECT {stockItemTableName}.*, {stockItemToChildTableName}.Quantity as Quantity";
            string fromExpression = $" FROM {stockItemToChildTableName} ";
            string joinExpression = $"INNER JOIN {stockItemTableName} ON {stockItemTableName}.Id={stockItemToChildTableName}.StockItemChildId";
            string whereExpression = $" WHERE {stockItemToChildTableName}.{nameof(StockItemToStockItemChild.StockItemId)}='{parentStockItemId}' " +
                                                  $"AND {stockItemTableName}.IsDeleted=0";

            if (!isVatPayer)
            {
                // In an interpolated string {0} inserts the literal 0, so items read for a non-VAT
                // payer get VatRate 0.
                selectExpression += $", {0} as {nameof(StockItem.VatRate)}";
            }

            // With a price list, children take the price and VAT-included flag from the
            // child-specific price when one exists, otherwise from the child item itself.
            // Relations with no row for this price list keep a null row through the join.
            if (sellingPriceId != null)
            {
                selectExpression += $", ifnull({stockItemSellingPriceTableName}.Amount, {stockItemTableName}.UnitPrice) as UnitPrice, ifnull({sellingPriceTableName}.IsVatIncluded, {stockItemTableName}.IsVatIncluded) as IsVatIncluded";
                // The join column name is read from the table mapping of StockItemRelationId, so
                // the SQL uses whatever column that property is mapped to.
                var stockItemSellingPriceTableMapping = Connection.Table<StockItemChildSellingPrice>().Table;
                var stockItemRelationIdColumnName = stockItemSellingPriceTableMapping.FindColumnWithPropertyName(nameof(StockItemChildSellingPrice.StockItemRelationId)).Name;
                joinExpression += $" LEFT JOIN {stockItemSellingPriceTableName} ON {stockItemToChildTableName}.Id={stockItemSellingPriceTableName}.{stockItemRelationIdColumnName} AND {stockItemSellingPriceTableName}.{nameof(StockItemChildSellingPrice.SellingPriceId)}='{sellingPriceId}'" +
                                 $" LEFT JOIN {sellingPriceTableName} ON {stockItemSellingPriceTableName}.SellingPriceId={sellingPriceTableName}.Id";
            }

            // The token is only checked before the query runs.
            token.ThrowIfCancellationRequested();

            return Connection.Query<StockItem>(selectExpression + fromExpression + joinExpression + whereExpression);
        }

        /// <summary>
        /// Unlike the price-list variant, event products are excluded here, and there is no price
        /// column and no relation quantity.
        /// </summary>
        public IEnumerable<StockItem> GetChildStockItems(Guid parentStockItemId)
        {
            string stockItemTableName = nameof(StockItem);
            string stockItemToChildTableName = nameof(StockItemToStockItemChild);
            string selectExpression = $"SELECT {stockItemTableName}.* ";
            string fromExpression = $"FROM {stockItemToChildTableName} ";
            string joinExpression = $"INNER JOIN {stockItemTableName} ON {stockItemTableName}.Id={stockItemToChildTableName}.StockItemChildId ";
            string whereExpression = $"WHERE {stockItemToChildTableName}.{nameof(StockItemToStockItemChild.StockItemId)}='{parentStockItemId}' " +
                                                   $"AND {stockItemTableName}.IsDeleted=0 " +
                                                   $"AND {stockItemTableName}.{nameof(StockItem.Type)}!={(int) StockItemType.EventProduct}";

            return Connection.Query<StockItem>(selectExpression + fromExpression + joinExpression + whereExpression);
        }

        /// <summary>
        /// Returns tied items of a parent, skipping relations marked IsNotExpedite and deleted
        /// items, optionally priced from one price list like the child query.
        /// </summary>
        public IEnumerable<StockItem> GetTiedStockItemsWithSellingPrice(Guid parentStockItemId, Guid? sellingPriceId, CancellationToken token)
        {
            string stockItemTableName = nameof(StockItem);
            string tiedStockItemTableName = nameof(TiedStockItem);
            string tiedStockItemSellingPriceTableName = nameof(TiedStockItemSellingPrice);
            string sellingPriceTableName = nameof(SellingPrice);

            string selectExpression = $"SELECT {stockItemTableName}.*";
            string fromExpression = $" FROM {tiedStockItemTableName} ";
            string joinExpression = $"INNER JOIN {stockItemTableName} ON {stockItemTableName}.Id={tiedStockItemTableName}.TiedStockItemId";
            string whereExpression = $" WHERE {tiedStockItemTableName}.{nameof(TiedStockItem.StockItemId)}='{parentStockItemId}' " +
                                       $"AND {tiedStockItemTableName}.IsNotExpedite!=1 AND {stockItemTableName}.IsDeleted=0";

            if (sellingPriceId != null)
            {
                selectExpression += $", ifnull({tiedStockItemSellingPriceTableName}.Amount, {stockItemTableName}.UnitPrice) as UnitPrice, ifnull({sellingPriceTableName}.IsVatIncluded, {stockItemTableName}.IsVatIncluded) as IsVatIncluded";
                var tiedStockItemSellingPriceTableMapping = Connection.Table<TiedStockItemSellingPrice>().Table;
                var stockItemRelationIdColumnName = tiedStockItemSellingPriceTableMapping.FindColumnWithPropertyName(nameof(TiedStockItemSellingPrice.StockItemRelationId)).Name;
                joinExpression += $" LEFT JOIN {tiedStockItemSellingPriceTableName} ON {tiedStockItemTableName}.Id={tiedStockItemSellingPriceTableName}.{stockItemRelationIdColumnName} AND {tiedStockItemSellingPriceTableName}.{nameof(TiedStockItemSellingPrice.SellingPriceId)}='{sellingPriceId}'" +
                                  $" LEFT JOIN {sellingPriceTableName} ON {tiedStockItemSellingPriceTableName}.SellingPriceId={sellingPriceTableName}.Id";
            }

            token.ThrowIfCancellationRequested();

            return Connection.Query<StockItem>(selectExpression + fromExpression + joinExpression + whereExpression);
        }

        /// <summary>
        /// INNER JOINs return only child relations that have a child-specific price row, one row
        /// per relation and price list. UnitPrice is the list amount with no fallback, and
        /// ParentStockItemId and SellingPriceId let callers group the rows.
        /// </summary>
        public IEnumerable<StockItemChild> GetAllCompletAndSuiteChildsWithSellingPrices(bool isVatPayer)
        {
            string stockItemTableName = nameof(StockItem);
            string stockItemToChildTableName = nameof(StockItemToStockItemChild);
            string stockItemSellingPriceTableName = nameof(StockItemChildSellingPrice);
            string sellingPriceTableName = nameof(SellingPrice);

            string selectExpression = $"SELECT {stockItemTableName}.*,{stockItemSellingPriceTableName}.Amount AS UnitPrice,{sellingPriceTableName}.IsVatIncluded AS IsVatIncluded,{stockItemToChildTableName}.Quantity AS Quantity,{stockItemToChildTableName}.StockItemId AS ParentStockItemId,{sellingPriceTableName}.Id AS SellingPriceId";

            if (!isVatPayer)
            {
                selectExpression += $",{0} as {nameof(StockItem.VatRate)}";
            }

            string fromExpression = $" FROM {stockItemTableName} ";
            var stockItemSellingPriceTableMapping = Connection.Table<StockItemChildSellingPrice>().Table;
            var stockItemRelationIdColumnName = stockItemSellingPriceTableMapping.FindColumnWithPropertyName(nameof(StockItemChildSellingPrice.StockItemRelationId)).Name;
            string joinExpression = $"INNER JOIN {stockItemToChildTableName} ON {stockItemTableName}.Id={stockItemToChildTableName}.StockItemChildId " +
                                    $"INNER JOIN {stockItemSellingPriceTableName} ON {stockItemToChildTableName}.Id={stockItemSellingPriceTableName}.{stockItemRelationIdColumnName} " +
                                    $"INNER JOIN {sellingPriceTableName} ON {stockItemSellingPriceTableName}.SellingPriceId={sellingPriceTableName}.Id ";
            string whereExpression = $"WHERE {stockItemTableName}.IsDeleted=0 ";

            return Connection.Query<StockItemChild>(selectExpression + fromExpression + joinExpression + whereExpression);
        }

        /// <summary>
        /// After the base update, every selling price, category link and tied item in the entity's
        /// collections gets StockItemId set to this entity's Id.
        /// </summary>
        protected override void UpdateSubEntities(StockItem entity)
        {
            base.UpdateSubEntities(entity);

            foreach (var stockItemSellingPrice in entity.SellingPrices)
            {
                stockItemSellingPrice.StockItemId = entity.Id;
            }

            foreach (var stockItemToWarehouseCategory in entity.StockItemWarehouseCategories)
            {
                stockItemToWarehouseCategory.StockItemId = entity.Id;
            }

            foreach (var tiedStockItem in entity.TiedStockItems)
            {
                tiedStockItem.StockItemId = entity.Id;
            }
        }

        public bool ExistAny()
        {
            // Only non-deleted rows count, so a table holding only soft-deleted items reports
            // false.
            return GetQuery(DeletedRecord.Without).Any();
        }

        /// <summary>
        /// SingleOrDefault returns null when no item has this Id. The group join adds the item's
        /// TiedStockItem rows through AddTiedStockItemsToStockItem, without filtering those rows
        /// for deletion.
        /// </summary>
        public StockItem GetWithTiedItems(Guid id, DeletedRecord deletedRecord = DeletedRecord.Without, CancellationToken token = default(CancellationToken))
        {
            token.ThrowIfCancellationRequested();

            return GetQuery(deletedRecord)
                                .Where(i => i.Id == id)
                                .GroupJoin(Connection.Table<TiedStockItem>(),
                                            si => si.Id,
                                           tsi => tsi.StockItemId,
                                            (si, tsis) => AddTiedStockItemsToStockItem(si, tsis))
                                                .SingleOrDefault();
        }

        public KeyValuePair<Guid, int>? GetStockItemPhId(Guid stockItemId)
        {
            // No IsDeleted condition, so soft-deleted items still return their PhId.
            var sql =
                $"SELECT {nameof(StockItem.PhId)} FROM {nameof(StockItem)} WHERE {nameof(StockItem.Id)} = '{stockItemId}';";

            // Only the PhId column is selected, so the mapped StockItem has just that property
            // filled; no row gives a null result.
            var tmp = Connection.Query<StockItem>(sql).SingleOrDefault();
            if (tmp != null)
            {
                return new KeyValuePair<Guid, int>(stockItemId, tmp.PhId);
            }

            return null;
        }

        /// <summary>
        /// Adds the tied rows only when there are any and returns the same instance, so it can
        /// serve as a join result selector.
        /// </summary>
        private StockItem AddTiedStockItemsToStockItem(StockItem stockItem, IEnumerable<TiedStockItem> tiedStockItems)
        {
            if (tiedStockItems != null && tiedStockItems.Any())
            {
                stockItem.TiedStockItems.AddRange(tiedStockItems);
            }

            return stockItem;
        }

        public IEnumerable<StockItem> GetStockItems(IEnumerable<Guid> stockItemsGuids)
        {
            // Only non-deleted items whose Id is in the given set are returned, ordered by Name;
            // ids with no matching row are silently absent.
            return GetQuery(DeletedRecord.Without).Where(s => stockItemsGuids.Contains(s.Id)).OrderBy(s => s.Name);
        }

        /// <summary>
        /// The first group join returns the same item with tied rows added, and the second joins
        /// child relations onto it by the same Id.
        /// </summary>
        public StockItem GetWithTiedAndChildItems(Guid id, DeletedRecord deletedRecord = DeletedRecord.Without)
        {
            return GetQuery(deletedRecord)
                .Where(i => i.Id == id)
                .GroupJoin(Connection.Table<TiedStockItem>(),
                    si => si.Id,
                    tsi => tsi.StockItemId,
                    (si, tsis) => AddTiedStockItemsToStockItem(si, tsis))
                .GroupJoin(Connection.Table<StockItemToStockItemChild>(),
                    si => si.Id,
                    tsi => tsi.StockItemId,
                    (si, tsis) => AddStockItemChildrenToStockItem(si, tsis))
                .SingleOrDefault();
        }

        /// <summary>
        /// Returns the ids of items in the given divisions plus the ids of parents whose set
        /// contains such an item; UNION removes duplicates. Example: child C in an inaccessible
        /// division and parent P of C give C and P. An empty id list gives IN (), which SQLite
        /// accepts and which matches nothing.
        /// </summary>
        public IEnumerable<GuidHolder> GetIdsOfStockItemsFromInaccesibleWarehouseDivisions(IEnumerable<Guid> idsOfInaccesibleWarehouseDivisions)
        {
            string commaSeparatedStringOfDivisionGuids =
                idsOfInaccesibleWarehouseDivisions.Select(i => $"'{i}'").JoinStringsWith(",");
            var sql = "WITH StockItemCte(Guid) AS (SELECT Id AS Guid FROM StockItem WHERE WarehouseDivisionId IN (" + commaSeparatedStringOfDivisionGuids + ")) " +
                      "SELECT Guid FROM StockItemCte UNION SELECT DISTINCT StockItemId AS Guid FROM StockItemToStockItemChild INNER JOIN StockItemCte ON StockItemToStockItemChild.StockItemChildId = StockItemCte.Guid;";
            return Connection.Query<GuidHolder>(sql);
        }

        public void DeleteRelatedChildStockItemsAndTheirSellingPrices(IEnumerable<Guid> idsOfStockItems)
        {
            DeleteRelatedStockItemsAndTheirSellingPrices<StockItemToStockItemChild, StockItemChildSellingPrice>(idsOfStockItems);
        }

        public void DeleteRelatedTiedStockItemsAndTheirSellingPrices(IEnumerable<Guid> idsOfStockItems)
        {
            DeleteRelatedStockItemsAndTheirSellingPrices<TiedStockItem, TiedStockItemSellingPrice>(idsOfStockItems);
        }

        /// <summary>
        /// Ids are copied into a temp table with a random name, then price rows are deleted before
        /// relation rows, because the price subquery finds its rows through the relation table.
        /// Column names are taken from TiedStockItemSellingPrice and StockItemToStockItemChild but
        /// used for both type arguments, so both relation types must share these property names. It
        /// all runs in one transaction.
        /// </summary>
        private void DeleteRelatedStockItemsAndTheirSellingPrices<TStockItemRelation, TStockItemRelationSellingPrice>(IEnumerable<Guid> idsOfStockItems)
            where TStockItemRelation : IStockItemRelation, new()
            where TStockItemRelationSellingPrice : IStockItemRelationSellingPrice, new()
        {
            // Six hex characters of a new Guid give names such as tmp_3f9a1c.
            var tmpTableName = "tmp_" + Guid.NewGuid().ToString("N").Substring(0, 6);

            Connection.RunInTransaction(() =>
            {
                //Create temp table.
                Connection.Execute("CREATE TEMPORARY TABLE " + tmpTableName + " (Id varchar(36));");

                //Insert ids of stockItems to tmp table
                foreach (var id in idsOfStockItems)
                {
                    // One INSERT per id; an empty sequence leaves the table empty and both deletes
                    // then match nothing.
                    Connection.Execute($"INSERT INTO {tmpTableName} ({nameof(EntityBase.Id)}) VALUES ('{id}');");
                }

                var stockItemRelationTableMapping = Connection.Table<TStockItemRelation>().Table;
                var stockItemRelationSellingPricetableMapping = Connection.Table<TStockItemRelationSellingPrice>().Table;
                var columnName = stockItemRelationSellingPricetableMapping.FindColumnWithPropertyName(nameof(TiedStockItemSellingPrice.StockItemRelationId)).Name;

                //Delete all stockItemSellingPrices where relationStockItemIds is in tmp table
                Connection.Execute(
                    $"DELETE FROM {stockItemRelationSellingPricetableMapping.TableName} WHERE {columnName} IN (SELECT DISTINCT {stockItemRelationTableMapping.TableName}.Id FROM {tmpTableName} LEFT JOIN " +
                    $"{stockItemRelationTableMapping.TableName} ON {tmpTableName}.Id = {stockItemRelationTableMapping.TableName}.{nameof(StockItemToStockItemChild.StockItemId)});");

                //Delete all relationStockItems where stockItemIds is in tmp table
                Connection.Execute($"DELETE FROM {stockItemRelationTableMapping.TableName} WHERE {nameof(StockItemToStockItemChild.StockItemId)} IN (SELECT DISTINCT Id FROM {tmpTableName});");

                //Drop tmp table
                Connection.DropTable(tmpTableName);
            });
        }

        public void MarkStockItemAsDeleted(Guid stockItemId)
        {
            // Soft delete: the row stays but is skipped by GetQuery(DeletedRecord.Without) and by
            // the SQL filters on IsDeleted = 0.
            var sql = $"UPDATE {nameof(StockItem)} SET {nameof(StockItem.IsDeleted)} = 1 WHERE {nameof(StockItem.Id)} = '{stockItemId}';";
            Connection.Execute(sql);
        }

        public void CreateIndexOnPhId()
        {
            Connection.CreateIndex(PhIdIndexName, nameof(StockItem), nameof(StockItem.PhId));
        }

        public void DropIndexOnPhId()
        {
            Connection.DropIndex(PhIdIndexName);
        }
        
        /// <summary>
        /// Same shape as AddTiedStockItemsToStockItem, returning the same instance for use in the
        /// second group join.
        /// </summary>
        private StockItem AddStockItemChildrenToStockItem(StockItem stockItem, IEnumerable<StockItemToStockItemChild> stockItemToStockItemChildren)
        {
            if (stockItemToStockItemChildren != null && stockItemToStockItemChildren.Any())
            {
                stockItem.StockItemToStockItemChildren.AddRange(stockItemToStockItemChildren);
            }

            return stockItem;
        }
    }
}
