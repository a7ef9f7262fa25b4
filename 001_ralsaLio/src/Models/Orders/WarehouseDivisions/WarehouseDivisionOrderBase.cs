/*
 * Fixes the entity as WarehouseDivisionSimple and the query parameters as
 * WarehouseDivisionQueryParams, leaving subclasses to choose the direction.
 */
using ralsaLio.Models.Orders.Directions;
using ralsaLio.Models.QueryParams;

namespace ralsaLio.Models.Orders.WarehouseDivisions
{
    public abstract class WarehouseDivisionOrderBase<TOrderDirection> : OrderBase<WarehouseDivisionSimple, WarehouseDivisionQueryParams, TOrderDirection>
        where TOrderDirection : OrderDirectionBase, new()
    {

    }
}
