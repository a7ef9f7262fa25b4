/*
 * Pairs an Id with a StockItemId, both settable Guids.
 */
using System;

namespace ralsaLio.Models
{
    public interface IStockItemRelation
    {
        Guid Id { get; set; }
        Guid StockItemId { get; set; }
    }
}
