/*
 * Declares paged incremental fetches of stock data: selling prices, stock items, warehouse
 * divisions and registration numbers. Each is filtered by an optional modification date and
 * limited by optional take and skip. Separate calls return the ids of deleted selling prices,
 * stock items and registration numbers. Warehouse divisions have no deleted-ids call here.
 */
using ralsaLio.Api.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.ApiServices.Interfaces
{
    public interface IStockItemApiService
    {
        Task<IEnumerable<SellingPriceDto>> GetSellingPrices(DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default);
        Task<IEnumerable<StockItemDto>> GetStockItems(DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default);
        Task<IEnumerable<WarehouseDivisionDto>> GetWarehouseDivisions(DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default);
        Task<IEnumerable<RegistrationNumberDto>> GetRegistrationNumbers(DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default);
        Task<List<Guid>> GetDeletedSellingPrices(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default);
        Task<List<Guid>> GetDeletedStockItems(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default);
        Task<List<Guid>> GetDeletedRegistrationNumbers(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default);
    }
}
