/*
 * Quantity-based stock item ordering built from two SQL expressions, a type flag and then a
 * computed available quantity. Both take the same direction keyword.
 */
using ralsaLio.Constants;
using ralsaLio.Models.Orders.Directions;
using ralsaLio.Models.QueryParams;

namespace ralsaLio.Models.Orders.StockItems
{
    public abstract class QuantityStockItemOrderBase<TOrderDirection>
        : StockItemOrderBase<TOrderDirection>
        where TOrderDirection : OrderDirectionBase, new()
    {
        /// <summary>
        /// Text, Complet and Suite types map to 0 and all other types to 1, so ASC lists those
        /// three types first.
        /// </summary>
        private readonly string stockItemType = $"(CASE WHEN {nameof(StockItemSimple.Type)} IN ({(int)StockItemType.Text},{(int)StockItemType.Complet},{(int)StockItemType.Suite}) THEN 0 ELSE 1 END)";

        /// <summary>
        /// Quantity minus PhReservedQuantity, ReservedQuantity (null counts as 0),
        /// ReclamationQuantity and ServicedQuantity. For example, 10 - 2 - null - 1 - 0 gives 7.
        /// </summary>
        private readonly string availableQuantity = $"({nameof(StockItemSimple.Quantity)} - {nameof(StockItemSimple.PhReservedQuantity)} - ifnull({nameof(StockItemSimple.ReservedQuantity)},0) - {nameof(StockItemSimple.ReclamationQuantity)} - {nameof(StockItemSimple.ServicedQuantity)})";

        protected override string Name
            => Resources.Strings.Quantity;

        public override bool IsGrouped => false;

        public override string GetSqlOrderBy(StockItemSimpleQueryParamsBase queryParams)
            => this.stockItemType + " " + OrderDirection.SqlDirection + ", " + this.availableQuantity + " " + OrderDirection.SqlDirection;

        public override string GetGroupTitle(StockItemSimple entity)
            => string.Empty;
    }
}
