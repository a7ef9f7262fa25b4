/*
 * Paging parameters plus an optional selling price id, null by default.
 */
using System;

namespace ralsaLio.Models.QueryParams
{
    public class StockItemSimpleQueryParamsBase : QueryParamsBase
    {
        public Guid? SellingPriceGuid { get; set; } = null;
    }
}
