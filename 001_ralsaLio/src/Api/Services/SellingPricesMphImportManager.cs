/*
 * Imports selling price definitions from the remote API into local SellingPrice entities.
 * GetEntitiesFromMph fetches one page of prices changed since the given date and records the
 * server time of that response. GetDeletedEntitiesFromMph returns the ids removed on the API side.
 * ConvertToEntities maps each DTO field by field.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ralsaLio.Api.Models;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using Velsara.Common.Extensions;

namespace ralsaLio.Api.Services
{
    public class SellingPricesMphImportManager : MphImportManagerWithRepositoryBase<SellingPrice, SellingPriceDto, SellingPriceRepository>
    {
        private IStockItemApiService apiService;
        /// <summary>
        /// The API service is resolved from the container on first use and then cached in the
        /// field.
        /// </summary>
        protected IStockItemApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IStockItemApiService>());

        protected override string ProgressMessage => Strings.SynchronizationOfSellingPrices;
        protected override AgendaType AgendaType => AgendaType.SellingPrice;

        protected override async Task<IEnumerable<SellingPriceDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            IEnumerable<SellingPriceDto> mphSellingPrices = await ApiService.GetSellingPrices(date, take: take, skip: skip);
            // This runs after every page, so SynchronizationTime ends up holding the server time
            // of the last response received.
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;

            return mphSellingPrices;
        }

        protected override async Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            return await ApiService.GetDeletedSellingPrices(date);
        }

        protected override IEnumerable<SellingPrice> ConvertToEntities(IEnumerable<SellingPriceDto> importedEntitiesDto)
        {
            var sellingPrices = new List<SellingPrice>();

            foreach (var sellingPriceDto in importedEntitiesDto)
            {
                // ValidTo is passed through GetLastTimeOfDay and ValidFrom is not. Both take the
                // DateTime part of the offset value, and a null date stays null.
                var sellingPrice = new SellingPrice
                {
                    Id = sellingPriceDto.Guid,
                    Code = sellingPriceDto.Code,
                    Name = sellingPriceDto.Name,
                    Type = sellingPriceDto.Type,
                    ValidityType = sellingPriceDto.ValidityType,
                    ValidFrom = sellingPriceDto.ValidFrom?.DateTime,
                    ValidTo = sellingPriceDto.ValidTo?.DateTime.GetLastTimeOfDay(),
                    Margin = sellingPriceDto.Margin,
                    Rebate = sellingPriceDto.Rebate,
                    Discount = sellingPriceDto.Discount,
                    IsVatIncluded = sellingPriceDto.IsVatIncluded,
                    Rounding = sellingPriceDto.Rounding,
                    Currency = sellingPriceDto.Currency,
                    ExchangeRate = sellingPriceDto.ExchangeRate
                };

                sellingPrices.Add(sellingPrice);
            }

            return sellingPrices;
        }
    }
}
