/*
 * Builds SQLite queries over stock items and their related price, category, child and tied-item
 * tables, and maps the rows to StockItem, StockItemSimple, StockItemChild or GuidHolder. Most
 * queries are put together as SQL text from small helper strings, in the order SELECT, FROM,
 * joins, WHERE, ORDER BY and then paging. When a price list is given, its price is joined in with
 * IFNULL, so items without a price-list row keep their own UnitPrice. Other members load an item
 * together with its tied and child link rows, soft-delete items, and remove link rows and their
 * prices inside a transaction. The PhId index can be dropped and created again under one fixed
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using ralsaLio.Constants;
using ralsaLio.Migration.Metadata;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.QueryParams;
using ralsaLio.Utils;
using SQLite;
using Velsara.Common.Extensions;
using Unity;

namespace ralsaLio.Repositories
{
    public class StockItemRepository : PhSyncRepositoryBase<StockItem>
    {
        /// <summary>
        /// Used by both CreateIndexOnPhId and DropIndexOnPhId, so the drop removes the same index
        /// the create made.
        /// </summary>
        private const string PhIdIndexName = "StockItem_PhId_Index";

        /// <summary>
        /// Unity builds the repository through this parameterless constructor; the other
        /// constructor passes a given DatabaseConnection to the base class.
        /// </summary>
        [InjectionConstructor]
        public StockItemRepository()
        {
        }

        public StockItemRepository(DatabaseConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// A null filter returns every row of GetQuery(); otherwise the expression is added as a
        /// Where on that query.
        /// </summary>
        public IEnumerable<StockItem> GetAll(Expression<Func<StockItem, bool>> filter = null)
        {
            return filter == null ? GetQuery().AsEnumerable() : GetQuery().Where(filter).AsEnumerable();
        }

        /// <summary>
        /// Counts only items whose HasSales flag is set, among the rows GetQuery() yields.
        /// </summary>
        public int GetUsableStockItemsCount()
        {
            return GetQuery().Count(x => x.HasSales);
        }

        /// <summary>
        /// UnitPrice is left out on purpose, and every caller appends its own UnitPrice column:
        /// either the plain StockItem.UnitPrice or the price-list IFNULL expression.
        /// </summary>
        private static string CreateBasicStockItemSelectExpression()
        {
            return "SELECT StockItem.Id,StockItem.Name,StockItem.Quantity,StockItem.PhReservedQuantity,StockItem.ReclamationQuantity," +
                   "StockItem.ServicedQuantity,StockItem.Type,StockItem.EanNormalized,StockItem.CodeNormalized,StockItem.PluString," +
                   "StockItem.NameNormalized,StockItem.UnitOfMeasurement,StockItem.WarehouseDivisionId,StockItem.IsDeleted";
        }

        private static string GetStockItemSellingPriceSelectExpression()
        {
            // When the LEFT JOIN finds no price-list row for an item, Amount is null and the
            // item's own UnitPrice is returned under the same name.
            return ", IFNULL(StockItemSellingPrice.Amount, StockItem.UnitPrice) as UnitPrice";
        }

        private static string GetStockItemSellingPriceJoinExpression()
        {
            return " LEFT JOIN StockItemSellingPrice ON StockItem.Id = StockItemSellingPrice.StockItemId";
        }

        private static string GetBasicStockItemWhereExpression()
        {
            // Every condition appended later starts with AND or OR, so it relies on this WHERE
            // clause always being present first.
            return $" WHERE StockItem.IsDeleted = 0 AND StockItem.HasSales = 1";
        }

        private static string GetStockItemSellingPriceWhereExpression(Guid sellingPriceGuid)
        {
            // Appended to the price-list join's ON clause, so only this price list's row is joined
            // and items without such a row keep a null row and the fallback price.
            return $" AND ({nameof(StockItemSellingPrice)}.{nameof(StockItemSellingPrice.SellingPriceId)} LIKE '{sellingPriceGuid}'" +
                   $" OR {nameof(StockItemSellingPrice)}.{nameof(StockItemSellingPrice.SellingPriceId)} IS NULL)";
        }

        private static string GetStockItemOrderByExpression()
        {
            return $" ORDER BY StockItem.{nameof(StockItem.NameNormalized)}";
        }

        private static string GetStockItemFromExpression()
        {
            return " FROM StockItem";
        }

        /// <summary>
        /// Builds one parameterised search over non-deleted items that have HasSales set. Each
        /// non-blank field in queryParams adds one LIKE condition. FilterByAll chooses whether the
        /// conditions are ORed inside one bracket or all ANDed.
        /// </summary>
        public IEnumerable<StockItemSimple> SearchStockItems(StockItemSimpleSearchQueryParams queryParams, CancellationToken token = default)
        {
            // Each search value becomes a contains pattern, so "abc" becomes "%abc%". All six
            // patterns are bound later, even when their condition is not in the query.
            var unitPriceLikeParam = $"%{queryParams.UnitPrice}%";
            var codeNormalizedLikeParam = $"%{queryParams.CodeNormalized}%";
            var eanLikeParam = $"%{queryParams.EanNormalized}%";
            var weigthEanLikeParam = string.Empty;
            var nameNormalizedLikeParam = $"%{queryParams.NameNormalized}%";
            var pluStringLikeParam = $"%{queryParams.PluString}%";

            // With FilterByAll, the first condition opens "AND (" and the later ones join with OR,
            // which gives for example "WHERE ... AND (NameNormalized LIKE ... OR PluString LIKE
            // ...)". Without it, all three values are plain AND joins and the bracket is empty.
            var basicFilteringOperator = queryParams.FilterByAll ? "AND (" : "AND";
            var similarityOperator = queryParams.FilterByAll ? "OR" : "AND";
            var closingBracket = queryParams.FilterByAll ? ")" : string.Empty;

            var selectExpression = CreateBasicStockItemSelectExpression();
            var fromExpression = GetStockItemFromExpression();
            var joinExpression = string.Empty;
            var whereExpression = GetBasicStockItemWhereExpression();

            // A unit-price filter must match the same price that is selected. With a price list,
            // that is the IFNULL of the list amount and the item price. Without one, it is
            // StockItem.UnitPrice.
            if (!queryParams.UnitPrice.IsNullOrWhiteSpace())
            {
                if (queryParams.SellingPriceGuid.HasValue)
                {
                    selectExpression += GetStockItemSellingPriceSelectExpression();
                    whereExpression += $" {basicFilteringOperator}" +
                                       " IFNULL(StockItemSellingPrice.Amount, StockItem.UnitPrice) LIKE @unitPriceLike";
                    // After the first appended condition the operator switches to the similarity
                    // operator. Later conditions therefore use OR inside the open bracket when
                    // FilterByAll is set.
                    basicFilteringOperator = similarityOperator;
                    joinExpression += GetStockItemSellingPriceJoinExpression() + GetStockItemSellingPriceWhereExpression(queryParams.SellingPriceGuid.Value);
                }
                else
                {
                    selectExpression += $",StockItem.{nameof(StockItem.UnitPrice)} as UnitPrice";
                    whereExpression += $" {basicFilteringOperator} StockItem.UnitPrice LIKE @unitPriceLike";
                    basicFilteringOperator = similarityOperator;
                }
            }
            else if (queryParams.SellingPriceGuid.HasValue)
            {
                selectExpression += GetStockItemSellingPriceSelectExpression();
                joinExpression += GetStockItemSellingPriceJoinExpression() + GetStockItemSellingPriceWhereExpression(queryParams.SellingPriceGuid.Value);
            }
            else
            {
                // With neither a price filter nor a price list, the item's own UnitPrice is
                // selected under the alias the result mapping expects.
                selectExpression += $",StockItem.{nameof(StockItem.UnitPrice)} as UnitPrice";
            }

            if (!queryParams.CodeNormalized.IsNullOrWhiteSpace())
            {
                whereExpression += $" {basicFilteringOperator} StockItem.{nameof(StockItem.CodeNormalized)} LIKE @codeNormalizedLikeName";
                basicFilteringOperator = similarityOperator;
            }

            if (!queryParams.EanNormalized.IsNullOrWhiteSpace())
            {
                var eanCondition = $"StockItem.{nameof(StockItem.EanNormalized)} LIKE @eanLike";

                // With weight EANs enabled, a 13-character EAN also matches weight items by its
                // first six characters. For example, "2012345012349" adds the pattern "201234%"
                // and requires IsWeightEan = 1. The two alternatives are bracketed so they form a
                // single term of the outer AND/OR chain.
                if (CompanyCacheProvider.Settings.IsWeightEanUsed && queryParams.EanNormalized.Length == 13)
                {
                    weigthEanLikeParam = queryParams.EanNormalized.Substring(0, 6) + "%";
                    eanCondition += $" OR (StockItem.{nameof(StockItem.EanNormalized)}" +
                                    $" LIKE @weigthEanLike AND StockItem.{nameof(StockItem.IsWeightEan)} = 1)";
                }

                whereExpression += $" {basicFilteringOperator} ({eanCondition})";
                basicFilteringOperator = similarityOperator;
            }

            if (!queryParams.NameNormalized.IsNullOrWhiteSpace())
            {
                whereExpression += $" {basicFilteringOperator} StockItem.{nameof(StockItem.NameNormalized)} LIKE @nameNormalizedLike";
                basicFilteringOperator = similarityOperator;
            }

            if (!queryParams.PluString.IsNullOrWhiteSpace())
            {
                whereExpression += $" {basicFilteringOperator} StockItem.{nameof(StockItem.PluString)} LIKE @pluStringName";
                basicFilteringOperator = similarityOperator;
            }

            // The closing bracket is added once after all conditions, and only when one of them
            // opened it.
            if (basicFilteringOperator == similarityOperator)
            {
                whereExpression += closingBracket;
            }

            var orderByExpression = GetStockItemOrderByExpression();
            // Cancellation is checked once, after the SQL text is built and before the command is
            // created and run.
            token.ThrowIfCancellationRequested();

            // Paging from TakeSkipToSqlite is appended last, after the ORDER BY, so pages follow
            // NameNormalized order.
            string query = selectExpression + fromExpression + joinExpression + whereExpression + orderByExpression + queryParams.TakeSkipToSqlite();

            // The search values reach SQLite only as bound named parameters. The price-list GUID
            // is already part of the SQL text through the join.
            var command = Connection.CreateCommand(query);
            command.Bind("@unitPriceLike", unitPriceLikeParam);
            command.Bind("@codeNormalizedLikeName", codeNormalizedLikeParam);
            command.Bind("@eanLike", eanLikeParam);
            command.Bind("@weigthEanLike", weigthEanLikeParam);
            command.Bind("@nameNormalizedLike", nameNormalizedLikeParam);
            command.Bind("@pluStringName", pluStringLikeParam);

            return command.ExecuteQuery<StockItemSimple>();
        }

        /// <summary>
        /// Loads a page of non-deleted sale items, optionally priced from one price list, limited
        /// to one warehouse category, and limited to a set of warehouse divisions.
        /// </summary>
        public IEnumerable<StockItemSimple> GetStockItemSimples(StockItemSimpleLoadQueryParams queryParams)
        {
            var selectExpression = CreateBasicStockItemSelectExpression();
            var fromExpression = GetStockItemFromExpression();
            var joinExpression = string.Empty;
            var whereExpression = GetBasicStockItemWhereExpression();

            if (queryParams.SellingPriceGuid.HasValue)
            {
                selectExpression += GetStockItemSellingPriceSelectExpression();
                joinExpression += GetStockItemSellingPriceJoinExpression() + GetStockItemSellingPriceWhereExpression(queryParams.SellingPriceGuid.Value);
            }
            else
            {
                // Unlike SearchStockItems, no alias is needed here, because the selected column is
                // already named UnitPrice.
                selectExpression += $",StockItem.{nameof(StockItem.UnitPrice)}";
            }

            if (queryParams.CategoryGuid.HasValue)
            {
                // The LEFT JOIN keeps items that have no category row, with null category columns.
                // The zero-category case below relies on those null rows.
                joinExpression += " LEFT JOIN StockItemToWarehouseCategory ON StockItem.Id = StockItemToWarehouseCategory.StockItemId";
                var categoryWhereExpression = $"{nameof(StockItemToWarehouseCategory)}.{nameof(StockItemToWarehouseCategory.WarehouseCategoryId)} LIKE '{queryParams.CategoryGuid}'";

                // When the requested category equals ZeroCategoryGuid, items with no category link
                // are included as well, because their joined WarehouseCategoryId is NULL.
                if (queryParams.CategoryGuid.Value.Equals(queryParams.ZeroCategoryGuid))
                {
                    categoryWhereExpression += $" OR {nameof(StockItemToWarehouseCategory)}.{nameof(StockItemToWarehouseCategory.WarehouseCategoryId)} IS NULL";
                }

                whereExpression += $" AND ({categoryWhereExpression})";
            }

            // A null or empty division list adds no filter. Otherwise each GUID is quoted and
            // joined into an IN list, for example "IN ('a…','b…')".
            if (queryParams.DivisionGuidList?.Any() == true)
            {
                whereExpression += $" AND {nameof(StockItem)}.{nameof(StockItem.WarehouseDivisionId)} IN (" + queryParams.DivisionGuidList.Select(g => $"'{g}'").JoinStringsWith(",") + ")";
            }

            var orderByExpression = GetStockItemOrderByExpression();

            return Connection.Query<StockItemSimple>(selectExpression + fromExpression + joinExpression + whereExpression + orderByExpression + queryParams.TakeSkipToSqlite());
        }

        /// <summary>
        /// Returns the non-deleted child items linked to a parent through
        /// StockItemToStockItemChild. When a price list is given, each child gets the price and the
        /// VAT-included flag that the link has for that list, and the item's own values are used
        /// when the link has none.
        /// </summary>
        public IEnumerable<StockItem> GetChildStockItemsWithSellingPrice(Guid parentStockItemId, Guid? sellingPriceId, bool isVatPayer, CancellationToken token = default)
        {
            var stockItemTableName = nameof(StockItem);
            var stockItemToStockItemChildTableName = nameof(StockItemToStockItemChild);
            var stockItemChildSellingPriceTableName = nameof(StockItemChildSellingPrice);
            var sellingPriceTableName = nameof(SellingPrice);

            // The link row's Quantity is selected as Quantity next to StockItem.*, which has its
            // own Quantity column.
            var selectSection = $"SELECT {stockItemTableName}.*, {stockItemToStockItemChildTableName}.{nameof(StockItemToStockItemChild.Quantity)} as Quantity";
            var fromSection = $" FROM {stockItemToStockItemChildTableName} ";
            var innerJoinSection = $"INNER JOIN {stockItemTableName} ON {stockItemTableName}.{nameof(StockItem.Id)}" +
                                   $"={stockItemToStockItemChildTableName}.{nameof(StockItemToStockItemChild.StockItemChildId)}";
            var whereSection = $" WHERE {stockItemToStockItemChildTableName}.{nameof(StockItemToStockItemChild.StockItemId)}='{parentStockItemId}' " +
                               $"AND {stockItemTableName}.{nameof(StockItem.IsDeleted)}=0";

            if (!isVatPayer)
            {
                // The interpolated {0} writes the literal 0, so for non-VAT payers an extra
                // VatRate column of 0 is added after StockItem.*.
                selectSection += $", {0} as {nameof(StockItem.VatRate)}";
            }

            if (sellingPriceId.HasValue)
            {
                selectSection += $", ifnull({stockItemChildSellingPriceTableName}.{nameof(StockItemChildSellingPrice.Amount)}, {stockItemTableName}.{nameof(StockItem.UnitPrice)}) as {nameof(StockItem.UnitPrice)}" +
                                 $", ifnull({sellingPriceTableName}.{nameof(SellingPrice.IsVatIncluded)}, {stockItemTableName}.{nameof(StockItem.IsVatIncluded)}) as {nameof(StockItem.IsVatIncluded)}";

                // The relation-id column name is read from the sqlite-net table mapping, so the
                // join uses the stored column name and not the property name.
                var stockItemChildSellingPriceTable = Connection.Table<StockItemChildSellingPrice>().Table;
                var stockItemRelationIdColumnName = stockItemChildSellingPriceTable.FindColumnWithPropertyName(nameof(StockItemChildSellingPrice.StockItemRelationId)).Name;

                // The child-price row is joined by link Id and by the requested price list in the
                // ON clause. SellingPrice is then LEFT JOINed only to read IsVatIncluded, and it
                // is null when no child-price row matched.
                innerJoinSection += $" LEFT JOIN {stockItemChildSellingPriceTableName} ON {stockItemToStockItemChildTableName}.{nameof(StockItemToStockItemChild.Id)}" +
                                    $"={stockItemChildSellingPriceTableName}.{stockItemRelationIdColumnName} AND {stockItemChildSellingPriceTableName}.{nameof(StockItemChildSellingPrice.SellingPriceId)}='{sellingPriceId}' LEFT JOIN {sellingPriceTableName}" +
                                    $" ON {stockItemChildSellingPriceTableName}.{nameof(StockItemChildSellingPrice.SellingPriceId)}={sellingPriceTableName}.{nameof(SellingPrice.Id)}";
                whereSection += $" AND ({stockItemChildSellingPriceTableName}.{nameof(StockItemChildSellingPrice.SellingPriceId)}='{sellingPriceId}'" +
                                $" OR {stockItemChildSellingPriceTableName}.{nameof(StockItemChildSellingPrice.SellingPriceId)} IS NULL)";
            }

            token.ThrowIfCancellationRequested();

            // A link row that points to a missing StockItem drops out because of the INNER JOIN.
            return Connection.Query<StockItem>(selectSection + fromSection + innerJoinSection + whereSection);
        }

        /// <summary>
        /// Returns the non-deleted children of a parent with their stored prices. Children whose
        /// Type is ProductHistory are left out, and the enum is compared by its integer value.
        /// </summary>
        public IEnumerable<StockItem> GetChildStockItems(Guid parentStockItemId)
        {
            var stockItemTableName = nameof(StockItem);
            var stockItemToStockItemChildTableName = nameof(StockItemToStockItemChild);

            var selectSection = $"SELECT {stockItemTableName}.* ";
            var fromSection = $"FROM {stockItemToStockItemChildTableName} ";
            var innerJoinSection = $"INNER JOIN {stockItemTableName} ON {stockItemTableName}.{nameof(StockItem.Id)}" +
                                   $"={stockItemToStockItemChildTableName}.{nameof(StockItemToStockItemChild.StockItemChildId)} ";
            var whereSection = $@"WHERE {stockItemToStockItemChildTableName}.{nameof(StockItemToStockItemChild.StockItemId)}='{parentStockItemId}' " +
                               $"AND {stockItemTableName}.{nameof(StockItem.IsDeleted)}=0 " +
                               $"AND {stockItemTableName}.{nameof(StockItem.Type)}!={(int)StockItemType.ProductHistory}";
            return Connection.Query<StockItem>(selectSection + fromSection + innerJoinSection + whereSection);
        }

        /// <summary>
        /// Returns the non-deleted tied items of a parent, leaving out links flagged IsNotExpedite.
        /// When a price list is given, it overlays the link-specific price and VAT-included flag,
        /// as GetChildStockItemsWithSellingPrice does for children. Unlike that method, the token
        /// is required and no VatRate override is applied.
        /// </summary>
        public IEnumerable<StockItem> GetTiedStockItemsWithSellingPrice(Guid parentStockItemId, Guid? sellingPriceId, CancellationToken token)
        {
            var stockItemTableName = nameof(StockItem);
            var tiedItemTableName = nameof(TiedStockItem);
            var tiedStockItemSellingPriceTableName = nameof(TiedStockItemSellingPrice);
            var sellingPriceTableName = nameof(SellingPrice);

            var selectSection = $"SELECT {stockItemTableName}.*";
            var fromSection = $" FROM {tiedItemTableName} ";
            var innerJoinSection = $"INNER JOIN {stockItemTableName} ON {stockItemTableName}.{nameof(StockItem.Id)}" +
                                   $"={tiedItemTableName}.{nameof(TiedStockItem.TiedStockItemId)}";
            var whereSection = $" WHERE {tiedItemTableName}.{nameof(TiedStockItem.StockItemId)}='{parentStockItemId}' " +
                               $"AND {tiedItemTableName}.{nameof(TiedStockItem.IsNotExpedite)}!=1 AND " +
                               $"{stockItemTableName}.{nameof(StockItem.IsDeleted)}=0";

            if (sellingPriceId.HasValue)
            {
                selectSection += $", ifnull({tiedStockItemSellingPriceTableName}.{nameof(TiedStockItemSellingPrice.Amount)}, {stockItemTableName}.{nameof(StockItem.UnitPrice)}) as {nameof(StockItem.UnitPrice)}" +
                                 $", ifnull({sellingPriceTableName}.{nameof(SellingPrice.IsVatIncluded)}, {stockItemTableName}.{nameof(StockItem.IsVatIncluded)}) as {nameof(StockItem.IsVatIncluded)}";

                // The variable is named for the table mapping of TiedStockItemSellingPrice; it is
                // used only to look up the stored name of the relation-id column.
                var tiedItemTable = Connection.Table<TiedStockItemSellingPrice>().Table;
                var stockItemRelationIdColumnName = tiedItemTable.FindColumnWithPropertyName(nameof(TiedStockItemSellingPrice.StockItemRelationId)).Name;

                innerJoinSection += $" LEFT JOIN {tiedStockItemSellingPriceTableName} ON {tiedItemTableName}.{nameof(TiedStockItem.Id)}" +
                                    $"={tiedStockItemSellingPriceTableName}.{stockItemRelationIdColumnName} AND {tiedStockItemSellingPriceTableName}.{nameof(TiedStockItemSellingPrice.SellingPriceId)}='{sellingPriceId}'" +
                                    $" LEFT JOIN {sellingPriceTableName} ON {tiedStockItemSellingPriceTableName}.{nameof(TiedStockItemSellingPrice.SellingPriceId)}={sellingPriceTableName}.{nameof(SellingPrice.Id)}";
                whereSection += $" AND ({tiedStockItemSellingPriceTableName}.{nameof(TiedStockItemSellingPrice.SellingPriceId)}='{sellingPriceId}'" +
                                $" OR {tiedStockItemSellingPriceTableName}.{nameof(TiedStockItemSellingPrice.SellingPriceId)} IS NULL)";
            }

            token.ThrowIfCancellationRequested();

            return Connection.Query<StockItem>(selectSection + fromSection + innerJoinSection + whereSection);
        }

        /// <summary>
        /// Returns one row for each pair of a child link and a price list that has a child-specific
        /// price. Because all joins are INNER, children without any StockItemChildSellingPrice row
        /// do not appear. UnitPrice is taken straight from the child price with no fallback, and
        /// each row is tagged with ParentStockItemId and SellingPriceId so callers can group the
        /// rows.
        /// </summary>
        public IEnumerable<StockItemChild> GetAllCompletAndSuiteChildsWithSellingPrices(bool isVatPayer)
        {
            var stockItemTableName = nameof(StockItem);
            var stockItemToStockItemChildTableName = nameof(StockItemToStockItemChild);
            var stockItemChildSellingPriceTableName = nameof(StockItemChildSellingPrice);
            var sellingPriceTableName = nameof(SellingPrice);

            var selectSection = $"SELECT {stockItemTableName}.*," +
                                $"{stockItemChildSellingPriceTableName}.{nameof(StockItemChildSellingPrice.Amount)} AS {nameof(StockItem.UnitPrice)}," +
                                $"{sellingPriceTableName}.{nameof(SellingPrice.IsVatIncluded)} AS {nameof(StockItem.IsVatIncluded)}," +
                                $"{stockItemToStockItemChildTableName}.{nameof(StockItemToStockItemChild.Quantity)} AS {nameof(StockItemChild.Quantity)}," +
                                $"{stockItemToStockItemChildTableName}.{nameof(StockItemToStockItemChild.StockItemId)} AS {nameof(StockItemChild.ParentStockItemId)}," +
                                $"{sellingPriceTableName}.{nameof(SellingPrice.Id)} AS {nameof(StockItemChild.SellingPriceId)}";

            if (!isVatPayer)
            {
                // The literal 0 is added as VatRate for non-VAT payers, in the same way as in
                // GetChildStockItemsWithSellingPrice.
                selectSection += $",{0} as {nameof(StockItem.VatRate)}";
            }

            var fromSection = $" FROM {stockItemTableName} ";

            var stockItemChildSellingPriceTable = Connection.Table<StockItemChildSellingPrice>().Table;
            var stockItemRelationIdColumnName = stockItemChildSellingPriceTable
                .FindColumnWithPropertyName(nameof(StockItemChildSellingPrice.StockItemRelationId)).Name;

            var innerJoinSection = $"INNER JOIN {stockItemToStockItemChildTableName}" +
                                   $" ON {stockItemTableName}.{nameof(StockItem.Id)}" +
                                   $"={stockItemToStockItemChildTableName}.{nameof(StockItemToStockItemChild.StockItemChildId)}" +
                                   $" INNER JOIN {stockItemChildSellingPriceTableName}" +
                                   $" ON {stockItemToStockItemChildTableName}.{nameof(StockItemToStockItemChild.Id)}" +
                                   $"={stockItemChildSellingPriceTableName}.{stockItemRelationIdColumnName}" +
                                   $" INNER JOIN {sellingPriceTableName}" +
                                   $" ON {stockItemChildSellingPriceTableName}.{nameof(StockItemChildSellingPrice.SellingPriceId)}" +
                                   $"={sellingPriceTableName}.{nameof(SellingPrice.Id)} ";

            var whereSection = $"WHERE {stockItemTableName}.{nameof(StockItem.IsDeleted)}=0 ";

            return Connection.Query<StockItemChild>(selectSection + fromSection + innerJoinSection + whereSection);
        }

        /// <summary>
        /// After the base update, the parent's Id is stamped onto every selling price,
        /// warehouse-category link and tied item, so the sub-rows point to this item. Each of the
        /// three collections must be non-null, because foreach over null throws.
        /// </summary>
        protected override void UpdateSubEntities(StockItem entity)
        {
            base.UpdateSubEntities(entity);

            foreach (var sellingPrice in entity.SellingPrices)
            {
                sellingPrice.StockItemId = entity.Id;
            }

            foreach (var warehouseCategory in entity.StockItemWarehouseCategories)
            {
                warehouseCategory.StockItemId = entity.Id;
            }

            foreach (var tiedStockItem in entity.TiedStockItems)
            {
                tiedStockItem.StockItemId = entity.Id;
            }
        }

        /// <summary>
        /// True as soon as GetQuery() yields at least one row.
        /// </summary>
        public bool ExistAny()
        {
            return GetQuery().Any();
        }

        /// <summary>
        /// Loads one item by Id, with deleted items included or left out as deletedRecord says.
        /// GroupJoin pairs the item with every TiedStockItem whose StockItemId equals its Id, and
        /// AddTiedStockItemsToStockItem attaches them. SingleOrDefault returns null when no item
        /// matches.
        /// </summary>
        public StockItem GetWithTiedItems(Guid id, DeletedRecord deletedRecord = DeletedRecord.Without, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();

            return GetQuery(deletedRecord)
                .Where(i => i.Id == id)
                .GroupJoin(Connection.Table<TiedStockItem>(),
                    si => si.Id, tsi => tsi.StockItemId, AddTiedStockItemsToStockItem)
                .SingleOrDefault();
        }

        /// <summary>
        /// Only the PhId column is selected. The result is null when no row has this Id, and
        /// otherwise a pair of the given Id and its PhId.
        /// </summary>
        public KeyValuePair<Guid, int>? GetStockItemPhId(Guid stockItemId)
        {
            var stockItem = Connection
                .Query<StockItem>($"SELECT {nameof(StockItem.PhId)} FROM {nameof(StockItem)} WHERE {nameof(StockItem.Id)} = '{stockItemId}';")
                .SingleOrDefault();

            return stockItem != null ? new KeyValuePair<Guid, int>(stockItemId, stockItem.PhId) : (KeyValuePair<Guid, int>?)null;
        }

        /// <summary>
        /// Result selector for GroupJoin. It appends the matched tied items to the item's
        /// collection and returns the same item, so an item without ties keeps its existing list.
        /// </summary>
        private StockItem AddTiedStockItemsToStockItem(StockItem stockItem, IEnumerable<TiedStockItem> tiedStockItems)
        {
            if (tiedStockItems != null && tiedStockItems.Any())
            {
                stockItem.TiedStockItems.AddRange(tiedStockItems);
            }

            return stockItem;
        }

        /// <summary>
        /// Every item whose Id is in the given set, ordered by Name. An empty set gives no rows.
        /// </summary>
        public IEnumerable<StockItem> GetStockItems(IEnumerable<Guid> stockItemsGuids)
        {
            return GetQuery().Where(s => stockItemsGuids.Contains(s.Id)).OrderBy(s => s.Name);
        }

        /// <summary>
        /// Like GetWithTiedItems, but after the tied items a second GroupJoin also attaches the
        /// item's StockItemToStockItemChild link rows.
        /// </summary>
        public StockItem GetWithTiedAndChildItems(Guid id, DeletedRecord deletedRecord = DeletedRecord.Without)
        {
            return GetQuery(deletedRecord).Where(i => i.Id == id)
                .GroupJoin(Connection.Table<TiedStockItem>(),
                    si => si.Id, tsi => tsi.StockItemId, AddTiedStockItemsToStockItem)
                .GroupJoin(Connection.Table<StockItemToStockItemChild>(),
                    si => si.Id, tsi => tsi.StockItemId, AddStockItemChildrenToStockItem)
                .SingleOrDefault();
        }

        /// <summary>
        /// Returns the Ids of items in the given divisions, together with the parents that have
        /// such an item as a direct child. For example, if child C is in an inaccessible division
        /// and parent P links to C, both C and P are returned. UNION removes duplicates, and only
        /// one parent level is followed.
        /// </summary>
        public IEnumerable<GuidHolder> GetIdsOfStockItemsFromInaccesibleWarehouseDivisions(IEnumerable<Guid> idsOfInaccesibleWarehouseDivisions)
        {
            var stringBuilder = idsOfInaccesibleWarehouseDivisions.Select(i => $"'{i}'").JoinStringsWith(",");

            var query = "WITH StockItemCte(Guid) AS " +
                        $"(SELECT Id AS Guid FROM StockItem WHERE {nameof(StockItem.WarehouseDivisionId)} IN ({stringBuilder})) " +
                        $"SELECT Guid FROM StockItemCte UNION SELECT DISTINCT {nameof(StockItemToStockItemChild.StockItemId)} AS Guid " +
                        $"FROM {nameof(StockItemToStockItemChild)} INNER JOIN StockItemCte" +
                        $" ON {nameof(StockItemToStockItemChild)}.{nameof(StockItemToStockItemChild.StockItemChildId)} = StockItemCte.Guid;";
            return Connection.Query<GuidHolder>(query);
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
        /// Removes all relation rows of the given items, together with the selling prices that hang
        /// off those relations, as one transaction. If any statement throws, RunInTransaction rolls
        /// the whole batch back.
        /// </summary>
        private void DeleteRelatedStockItemsAndTheirSellingPrices<TStockItemRelation, TStockItemRelationSellingPrice>(IEnumerable<Guid> idsOfStockItems)
            where TStockItemRelation: IStockItemRelation, new() where TStockItemRelationSellingPrice: IStockItemRelationSellingPrice, new()
        {
            // The temporary table gets "tmp_" plus six hex digits of a new GUID, for example
            // "tmp_3f9a1c", so that concurrent calls do not collide on one name.
            var tmpTableName = "tmp_" + Guid.NewGuid().ToString("N").Substring(0, 6);

            Connection.RunInTransaction(() =>
            {
                Connection.Execute($"CREATE TEMPORARY TABLE {tmpTableName} ({nameof(StockItem.Id)} varchar(36));");

                // One INSERT per Id fills the temporary table that both DELETE statements read.
                foreach (var id in idsOfStockItems)
                {
                    Connection.Execute($"INSERT INTO {tmpTableName} ({nameof(StockItem.Id)}) VALUES ('{id}');");
                }

                var stockItemRelationTable = Connection.Table<TStockItemRelation>().Table;
                var tiedItemSellingPriceTable = Connection.Table<TStockItemRelationSellingPrice>().Table;
                var stockItemRelationIdColumnName = tiedItemSellingPriceTable
                    .FindColumnWithPropertyName(nameof(IStockItemRelationSellingPrice.StockItemRelationId)).Name;

                // The prices must go first, because their subquery finds the relation Ids through
                // the relation rows that the next statement deletes. Items that have no relation
                // yield NULL from the LEFT JOIN, and NULL in the IN list matches no price row.
                Connection.Execute($"DELETE FROM {tiedItemSellingPriceTable.TableName} WHERE {stockItemRelationIdColumnName} " +
                                   $"IN (SELECT DISTINCT {stockItemRelationTable.TableName}.{nameof(IStockItemRelation.Id)} " +
                                   $"FROM {tmpTableName} LEFT JOIN {stockItemRelationTable.TableName} ON {tmpTableName}.{nameof(StockItem.Id)} = {stockItemRelationTable.TableName}.{nameof(IStockItemRelation.StockItemId)});");
                Connection.Execute($"DELETE FROM {stockItemRelationTable.TableName} WHERE {nameof(IStockItemRelation.StockItemId)} " +
                                   $"IN (SELECT DISTINCT {nameof(StockItem.Id)} FROM {tmpTableName});");
                // The temporary table is dropped inside the same transaction once both deletes are
                // done.
                Connection.DropTable(tmpTableName);
            });
        }

        /// <summary>
        /// Soft delete: the row stays and only IsDeleted is set. The queries above that filter on
        /// IsDeleted = 0 then skip it.
        /// </summary>
        public void MarkStockItemAsDeleted(Guid stockItemId)
        {
            var query = $"UPDATE {nameof(StockItem)} SET {nameof(StockItem.IsDeleted)} = 1 WHERE {nameof(StockItem.Id)} = '{stockItemId}';";
            Connection.Execute(query);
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
        /// Result selector for the second GroupJoin in GetWithTiedAndChildItems. It appends the
        /// item's child link rows and returns the same item.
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
