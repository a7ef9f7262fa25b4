/*
 * Warehouse-based stock item ordering: the SQL sorts on
 * WarehouseDivisionTopCodeTempTable.TopCodeNormalized, so the query must include that table.
 * Results are ungrouped.
 */
using ralsaLio.Models.Orders.Directions;
using ralsaLio.Models.QueryParams;

namespace ralsaLio.Models.Orders.StockItems
{
    public abstract class WarehouseCodeStockItemOrderBase<TOrderDirection>
        : StockItemOrderBase<TOrderDirection>
        where TOrderDirection : OrderDirectionBase, new()
    {
        protected override string Name
            => Resources.Strings.Warehouse;

        public override bool IsGrouped => false;

        public override string GetSqlOrderBy(StockItemSimpleQueryParamsBase queryParams)
            => "WarehouseDivisionTopCodeTempTable.TopCodeNormalized " + OrderDirection.SqlDirection;

        public override string GetGroupTitle(StockItemSimple entity)
            => string.Empty;

        /// <summary>
        /// Current-culture, case-insensitive comparer shared by both direction subclasses for
        /// in-memory sorting.
        /// </summary>
        protected System.StringComparer StringComparer => System.StringComparer.CurrentCultureIgnoreCase;
    }
}
