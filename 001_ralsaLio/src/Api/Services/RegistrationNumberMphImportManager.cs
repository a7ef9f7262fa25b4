/*
 * Imports registration numbers page by page from the stock item API, passing the caller's date,
 * take and skip through to the request, and takes the deleted Guids from the server as they come.
 * After each download it records the server time of that response as SynchronizationTime.
 * ConvertToEntities maps each DTO to a RegistrationNumber without any lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api.Models;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Constants.Xml;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Models;
using ralsaLio.Providers;

namespace ralsaLio.Api.Services
{
    public class RegistrationNumberMphImportManager : MphImportManagerWithRepositoryBase<RegistrationNumber, RegistrationNumberDto, RegistrationNumberRepository>
    {
        private IStockItemApiService apiService;
        protected IStockItemApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IStockItemApiService>());

        protected override string ProgressMessage => Resources.Strings.SynchronizationOfRegistrationNumbers;

        protected override AgendaType AgendaType => AgendaType.RegistrationNumber;

        protected override async Task<IEnumerable<RegistrationNumberDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            // Paging depends fully on take and skip, and the date limits results to changes after
            // it.
            var registrationNumberDto = await ApiService.GetRegistrationNumbers(date, take, skip);
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;

            return registrationNumberDto;
        }

        protected override async Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            // The server's deleted list is returned unfiltered, so a Guid present in both lists is
            // reported by both calls.
            return await ApiService.GetDeletedRegistrationNumbers(date);
        }

        protected override IEnumerable<RegistrationNumber> ConvertToEntities(IEnumerable<RegistrationNumberDto> importedEntitiesDto)
        {
            // The Select is deferred, so every enumeration of the result builds new entity
            // objects. ComplaintQuantity maps to ReclamationQuantity and ItemTemplateGuid to
            // StockItemId.
            return importedEntitiesDto.Select(entity => new RegistrationNumber
            {
                Id = entity.Guid,
                PhId = entity.PohodaId,
                Name = entity.Name,
                StockItemId = entity.ItemTemplateGuid,
                Quantity = entity.Quantity,
                ReclamationQuantity = entity.ComplaintQuantity,
                ServicedQuantity = entity.ServicedQuantity,
                ExpirationDate = entity.ExpirationDate
            });
        }
    }
}
