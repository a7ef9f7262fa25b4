/*
 * Warehouse division ordering by the AllowNegativeStockQuantity column. It is ungrouped and
 * labeled with the NegativeStockQuantity resource.
 */
using ralsaLio.Models.Orders.Directions;
using ralsaLio.Models.QueryParams;

namespace ralsaLio.Models.Orders.WarehouseDivisions
{
    public abstract class AllowNegativeStockQuantityWarehouseDivisionOrderBase<TOrderDirection>
        : WarehouseDivisionOrderBase<TOrderDirection>
        where TOrderDirection : OrderDirectionBase, new()
    {
        /// <summary>
        /// Taken through nameof, so the SQL column text equals the property name and follows
        /// renames of that property.
        /// </summary>
        private readonly string allowNegativeStockQuantity = nameof(WarehouseDivisionSimple.AllowNegativeStockQuantity);

        protected override string Name
            => Resources.Strings.NegativeStockQuantity;

        public override bool IsGrouped => false;

        public override string GetGroupTitle(WarehouseDivisionSimple entity)
            => string.Empty;

        public override string GetSqlOrderBy(WarehouseDivisionQueryParams queryParams)
            => allowNegativeStockQuantity + " " + OrderDirection.SqlDirection;
    }
}
