/*
 * Paging parameters with a sort order typed for WarehouseDivisionSimple results.
 */
using ralsaLio.Models.Orders;

namespace ralsaLio.Models.QueryParams
{
    public class WarehouseDivisionQueryParams : QueryParamsBase
    {
        public new IOrder<WarehouseDivisionSimple, WarehouseDivisionQueryParams> Order { get; set; }
    }
}
