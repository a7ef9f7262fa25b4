/*
 * Imports cost centres from the server's full list, then points the active company at the user's
 * default centre. Deleted IDs are not fetched from the server. They are computed as local
 * non-deleted centres missing from the last converted batch, so ConvertToEntities must run before
 * GetDeletedEntitiesFromMph. After the import, the company's Centre is set to the default centre's
 * PhId, or to null when none resolves, and it is saved only if the value changed.
 */
using ralsaLio.Api.Models;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services
{
    public class CentreMphImportManager : MphImportManagerWithRepositoryBase<CostCenter, CentreDto, CostCenterRepository>
    {
        private IGeneralListApiService apiService;

        protected IGeneralListApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IGeneralListApiService>());
        /// <summary>
        /// Holds the most recently converted list, which GetDeletedEntitiesFromMph reads.
        /// </summary>
        private List<CostCenter> ImportedEntities { get; set; }
        protected override string ProgressMessage => Strings.SynchronizationOfCostCenter;
        protected override AgendaType AgendaType => AgendaType.CostCenter;

        protected override async Task<IEnumerable<CentreDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            IEnumerable<CentreDto> result = await ApiService.GetCentres();
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;
            return result;
        }

        protected override Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            // For example, with local centres A, B and C and imported A and C, B's Id is returned
            // as deleted. GuidEqualityComparer is used for the matching.
            return Task.FromResult(
                Repository
                .GetQuery(DeletedRecord.Without)
                .ToList()
                .Except(ImportedEntities, new GuidEqualityComparer<CostCenter>())
                .Select(i => i.Id)
                );
        }
        protected override IEnumerable<CostCenter> ConvertToEntities(IEnumerable<CentreDto> importedEntitiesDto)
        {
            var entities = new List<CostCenter>();
            foreach (var entity in importedEntitiesDto)
            {
                // The server Guid becomes Id, so lookups and the deletion comparison both work by
                // that Guid.
                entities.Add(new CostCenter()
                {
                    Id = entity.Guid,
                    PhId = entity.PohodaId,
                    Code = entity.Code,
                    Name = entity.Name,
                });
            }
            ImportedEntities = entities;
            return entities;
        }

        protected override async Task AfterProcessImport()
        {
            await base.AfterProcessImport();
            int? defaultCentrePhId = null;
            // A missing user, a missing default, or a centre not found locally each leave
            // defaultCentrePhId null, which clears the company's Centre.
            Guid? defaultCentreGuid = MphUserProvider.CurrentUser?.DefaultCentreGuid;
            if (defaultCentreGuid != null)
            {
                CostCenter costCenter = Repository.Get(defaultCentreGuid.Value);
                if (costCenter != null)
                {
                    defaultCentrePhId = costCenter.PhId;
                }
            }

            // The company is written to the repository only when the value differs, which avoids
            // an update on every import.
            if (CompanyCacheProvider.ActiveCompany.Centre != defaultCentrePhId)
            {
                CompanyCacheProvider.ActiveCompany.Centre = defaultCentrePhId;
                ContainerProvider.Resolve<CompanyRepository>().InsertOrUpdate(CompanyCacheProvider.ActiveCompany);
            }
        }
    }
}
