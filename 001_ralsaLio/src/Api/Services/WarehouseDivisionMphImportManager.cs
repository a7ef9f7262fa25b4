/*
 * Replaces the local warehouse divisions with the full list from the API on each import.
 * BeforeProcessImport empties the table and drops a temporary table. GetEntitiesFromMph ignores
 * the date, so every run pages through all divisions. GetEntitiesFromMph also records the server
 * time of each response. GetDeletedEntitiesFromMph reports no ids, because the table was already
 * emptied. ConvertToEntities maps each DTO, and AfterProcessImport then passes the negative stock
 * setting on to child divisions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api.Models;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;

namespace ralsaLio.Api.Services
{
    public class WarehouseDivisionMphImportManager : MphImportManagerWithRepositoryBase<WarehouseDivision, WarehouseDivisionDto, WarehouseDivisionRepository>
    {
        private IStockItemApiService apiService;
        protected IStockItemApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IStockItemApiService>());

        protected override string ProgressMessage => Strings.SynchronizationOfWarehouseDivisions;
        protected override AgendaType AgendaType => AgendaType.WarehouseDivision;

        protected override void BeforeProcessImport(IProgress<string> progressMessage)
        {
            base.BeforeProcessImport(progressMessage);

            // The table is emptied before any page is fetched, so the divisions received in this
            // run become the whole local set.
            Repository.DeleteAll();
            Repository.DropWarehouseDivisionTopCodeTempTable();
        }

        protected override async Task AfterProcessImport()
        {
            // The base work is awaited, so it is finished before the negative stock flag is
            // passed on to child divisions.
            await base.AfterProcessImport();
            ContainerProvider.Resolve<WarehouseDivisionService>().SetAllowNegativeStockQuantityToChildWarehouseDivisions();
        }

        protected override async Task<IEnumerable<WarehouseDivisionDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            // Null replaces the date, so the API returns every division and not only changed ones.
            // This matches the table being emptied first.
            IEnumerable<WarehouseDivisionDto> warehouseDivisions = await ApiService.GetWarehouseDivisions(null, take: take, skip: skip);
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;

            return warehouseDivisions;
        }

        protected override Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            // A completed task with no ids is returned directly, because no deletions need to be
            // applied to a table that was just emptied.
            return Task.FromResult(Enumerable.Empty<Guid>());
        }

        protected override IEnumerable<WarehouseDivision> ConvertToEntities(IEnumerable<WarehouseDivisionDto> importedEntitiesDto)
        {
            var warehouseDivisions = new List<WarehouseDivision>();

            foreach (var warehouseDivisionDto in importedEntitiesDto)
            {
                // A missing PohodaId becomes 0 in PhId. PhId is the value that stock item imports
                // match against StorageId.
                WarehouseDivision warehouseDivision = new WarehouseDivision()
                {
                    Id = warehouseDivisionDto.Guid,
                    Name = warehouseDivisionDto.Name,
                    StoreId = warehouseDivisionDto.StoreId,
                    PhId = warehouseDivisionDto.PohodaId.GetValueOrDefault(),
                    Code = warehouseDivisionDto.Code,
                    ParentId = warehouseDivisionDto.ParentId
                };

                // When the API sends no value, AllowNegativeStockQuantity keeps the entity's
                // default.
                if (warehouseDivisionDto.IsNegativeStockQuantityAllowed != null)
                {
                    warehouseDivision.AllowNegativeStockQuantity = (bool)warehouseDivisionDto.IsNegativeStockQuantityAllowed;
                }

                warehouseDivisions.Add(warehouseDivision);
            }

            return warehouseDivisions;
        }
    }
}
