/*
 * Name-based stock item ordering: SQL sorts on StockItem.NameNormalized and results are grouped.
 * The shared comparer gives subclasses current-culture, case-insensitive in-memory sorting.
 */
using ralsaLio.Models.Orders.Directions;
using ralsaLio.Models.QueryParams;
using Velsara.Common.Extensions;

namespace ralsaLio.Models.Orders.StockItems
{
    public abstract class NameStockItemOrderBase<TOrderDirection>
        : StockItemOrderBase<TOrderDirection>
        where TOrderDirection : OrderDirectionBase, new()
    {
        private readonly string nameNormalized = "StockItem.NameNormalized";

        protected override string Name
            => Resources.Strings.Name;

        public override bool IsGrouped
            => true;

        public override string GetSqlOrderBy(StockItemSimpleQueryParamsBase queryParams)
            => nameNormalized + " " + OrderDirection.SqlDirection;

        /// <summary>
        /// The heading is the lowercased first character, e.g. "Anvil" gives "a". Null, empty or
        /// whitespace-only names give an empty heading, so Substring is never reached for them.
        /// </summary>
        public override string GetGroupTitle(StockItemSimple entity)
            => entity.NameNormalized.IsNullOrWhiteSpace() ? string.Empty : entity.NameNormalized.Substring(0, 1).ToLower();

        protected System.StringComparer StringComparer => System.StringComparer.CurrentCultureIgnoreCase;
    }
}
