/*
 * Pulls stock data through the inherited GetEntities and GetDeletedEntities, using one request
 * type per list. Each list call carries modifiedDate, take and skip together, so a caller walks a
 * large list by keeping take fixed and raising skip by it: with take 100, skip goes 0, 100, 200.
 * The deleted calls send only the change date and return guids, not records.
 */
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Requests.GetDeletedEntities;
using ralsaLio.Api.Models.Requests.GetEntities;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.ApiServices
{
    /// <summary>
    /// Stock items, selling prices, warehouse divisions and registration numbers, paged by take
    /// and skip and limited to changes since modifiedDate when one is given.
    /// </summary>
    public class StockItemApiService : ApiServiceBase, IStockItemApiService
    {
        public Task<IEnumerable<SellingPriceDto>> GetSellingPrices(DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default)
        {
            // Any of modifiedDate, take and skip may be null. Each is put into the request as
            // given, and none is checked here.
            return GetEntities(new GetSellingPricesRequestDto() { ModifiedDate = modifiedDate, Take = take, Skip = skip }, cancellationToken);
        }

        public Task<IEnumerable<StockItemDto>> GetStockItems(DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default)
        {
            return GetEntities(new GetStockItemsRequestDto() { ModifiedDate = modifiedDate, Take = take, Skip = skip }, cancellationToken);
        }

        public Task<IEnumerable<WarehouseDivisionDto>> GetWarehouseDivisions(DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default)
        {
            // Warehouse divisions are paged and filtered by change date in the same way as the
            // stock items.
            return GetEntities(new GetWarehouseDivisionsRequestDto() { ModifiedDate = modifiedDate, Take = take, Skip = skip }, cancellationToken);
        }

        public Task<IEnumerable<RegistrationNumberDto>> GetRegistrationNumbers(DateTimeOffset? modifiedDate, int? take, int? skip, CancellationToken cancellationToken = default)
        {
            return GetEntities(new GetRegistrationNumbersRequestDto() { ModifiedDate = modifiedDate, Take = take, Skip = skip }, cancellationToken);
        }

        /// <summary>
        /// A deleted call carries no take or skip, so all guids changed since modifiedDate come
        /// back in one list.
        /// </summary>
        public Task<List<Guid>> GetDeletedSellingPrices(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default)
        {
            return GetDeletedEntities(new GetDeletedSellingPricesRequestDto() { ModifiedDate = modifiedDate }, cancellationToken);
        }

        public Task<List<Guid>> GetDeletedStockItems(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default)
        {
            // Deleted stock items are asked for with the item-template request type, so their
            // guids come from that route.
            return GetDeletedEntities(new GetDeletedItemTemplatesRequestDto() { ModifiedDate = modifiedDate }, cancellationToken);
        }

        public Task<List<Guid>> GetDeletedRegistrationNumbers(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default)
        {
            return GetDeletedEntities(new GetDeletedRegistrationNumbersRequestDto() { ModifiedDate = modifiedDate }, cancellationToken);
        }
    }
}
