/*
 * Price-based stock item ordering whose SQL expression depends on the query parameters. It is
 * ungrouped and labeled with the Price resource.
 */
using ralsaLio.Models.Orders.Directions;
using ralsaLio.Models.QueryParams;
using System;

namespace ralsaLio.Models.Orders.StockItems
{
    public abstract class UnitPriceStockItemOrderBase<TOrderDirection>
        : StockItemOrderBase<TOrderDirection>
        where TOrderDirection : OrderDirectionBase, new()
    {
        protected override string Name
            => Resources.Strings.Price;

        public override bool IsGrouped => false;

        public override string GetSqlOrderBy(StockItemSimpleQueryParamsBase queryParams)
            => GetUnitPriceSqlOrderBy(queryParams.SellingPriceGuid) + " " + OrderDirection.SqlDirection;

        /// <summary>
        /// With a selling price selected, its amount is used, and StockItem.UnitPrice fills in
        /// where the amount is null. Without one, only StockItem.UnitPrice is used. The first form
        /// requires the query to join StockItemSellingPrice.
        /// </summary>
        private string GetUnitPriceSqlOrderBy(Guid? sellingPriceGuid)
            => sellingPriceGuid.HasValue
                    ? "IFNULL(StockItemSellingPrice.Amount, StockItem.UnitPrice)"
                    : "StockItem.UnitPrice";

        public override string GetGroupTitle(StockItemSimple entity)
            => string.Empty;
    }
}
