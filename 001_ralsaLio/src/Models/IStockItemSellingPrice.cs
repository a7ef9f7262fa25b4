/*
 * Read-only amount tied to a stock item Guid and a selling price Guid.
 */
using System;

namespace ralsaLio.Models
{
    public interface IStockItemSellingPrice
    {
        Guid StockItemId { get; }
        Guid SellingPriceId { get; }
        decimal Amount { get; }
    }
}
