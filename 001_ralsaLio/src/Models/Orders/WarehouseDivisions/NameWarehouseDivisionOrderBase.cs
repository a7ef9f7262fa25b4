/*
 * Name-labeled warehouse division ordering whose SQL, in-memory sorts and group headings all key
 * on CodeNormalized, with results grouped.
 */
using ralsaLio.Models.Orders.Directions;
using ralsaLio.Models.QueryParams;

namespace ralsaLio.Models.Orders.WarehouseDivisions
{
    public abstract class NameWarehouseDivisionOrderBase<TOrderDirection>
        : WarehouseDivisionOrderBase<TOrderDirection>
        where TOrderDirection : OrderDirectionBase, new()
    {
        private readonly string codeNormalized = nameof(WarehouseDivisionSimple.CodeNormalized);

        protected override string Name
            => Resources.Strings.Name;

        public override bool IsGrouped => true;

        protected System.StringComparer StringComparer => System.StringComparer.CurrentCultureIgnoreCase;

        /// <summary>
        /// The heading is the lowercased first character, e.g. "B12" gives "b". CodeNormalized must
        /// be non-null and at least one character long, because Substring(0, 1) needs one
        /// character.
        /// </summary>
        public override string GetGroupTitle(WarehouseDivisionSimple entity)
            => entity.CodeNormalized.Substring(0, 1).ToLower();

        public override string GetSqlOrderBy(WarehouseDivisionQueryParams queryParams)
            => codeNormalized + " " + OrderDirection.SqlDirection;
    }
}
