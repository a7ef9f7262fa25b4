/*
 * Pairs an Id with a StockItemRelationId, both settable Guids.
 */
using System;

namespace ralsaLio.Models
{
    public interface IStockItemRelationSellingPrice
    {
        Guid Id { get; set; }
        Guid StockItemRelationId { get; set; }
    }
}
