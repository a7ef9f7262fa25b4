/*
 * Load parameters for StockItemSimple lists: a division id list, an optional category that is null
 * by default, a ZeroCategoryGuid, and a sort order that defaults to AscNameStockItemOrder.
 */
using ralsaLio.Models.Orders;
using ralsaLio.Models.Orders.StockItems;
using System;
using System.Collections.Generic;

namespace ralsaLio.Models.QueryParams
{
    public class StockItemSimpleLoadQueryParams : StockItemSimpleQueryParamsBase
    {
        public IEnumerable<Guid> DivisionGuidList { get; set; }
        public Guid? CategoryGuid { get; set; } = null;
        public Guid ZeroCategoryGuid { get; set; }

        public IOrder<StockItemSimple, StockItemSimpleQueryParamsBase> Order { get; set; } = new AscNameStockItemOrder(); 
    }
}
