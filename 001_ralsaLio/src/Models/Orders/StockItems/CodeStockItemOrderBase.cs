/*
 * Code-based stock item ordering shared by both directions: ungrouped, labeled with the Code
 * resource. It emits the column plus the direction keyword, e.g. "StockItem.CodeNormalized DESC".
 */
using ralsaLio.Models.Orders.Directions;
using ralsaLio.Models.QueryParams;

namespace ralsaLio.Models.Orders.StockItems
{
    public abstract class CodeStockItemOrderBase<TOrderDirection>
        : StockItemOrderBase<TOrderDirection>
        where TOrderDirection : OrderDirectionBase, new()
    {
        protected override string Name
            => Resources.Strings.Code;

        public override bool IsGrouped => false;

        public override string GetSqlOrderBy(StockItemSimpleQueryParamsBase queryParams)
            => "StockItem.CodeNormalized " + OrderDirection.SqlDirection;

        /// <summary>
        /// No group headings, consistent with IsGrouped being false.
        /// </summary>
        public override string GetGroupTitle(StockItemSimple entity)
            => string.Empty;
    }
}
