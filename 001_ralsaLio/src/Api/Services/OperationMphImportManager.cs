/*
 * Imports operations from the API's activity list, always fetching the full list whatever date is
 * passed. ConvertToEntities keeps the converted list, and GetDeletedEntitiesFromMph reports every
 * stored operation missing from it, so conversion must run before deletions are requested.
 * AfterProcessImport then copies the PhId of the current user's default activity into the active
 * company's Operation and writes the company only when that value changes.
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
using ralsaLio.Services;
using ralsaLio.Utils;

namespace ralsaLio.Api.Services
{
    public class OperationMphImportManager : MphImportManagerWithRepositoryBase<Operation, ActivityDto, OperationRepository>
    {
        private IGeneralListApiService apiService;
        protected IGeneralListApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IGeneralListApiService>());

        /// <summary>
        /// Set by ConvertToEntities; it stays null until then, and GetDeletedEntitiesFromMph cannot
        /// compare against a null list.
        /// </summary>
        private List<Operation> ImportedEntities { get; set; }

        protected override string ProgressMessage => Resources.Strings.SynchronizationOfOperations;

        protected override AgendaType AgendaType => AgendaType.Operation;

        protected override async Task<IEnumerable<ActivityDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            var activities = await ApiService.GetActivities();
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;

            return activities;
        }

        protected override Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
            => Task.FromResult(Repository.GetQuery().ToList().Except(ImportedEntities, new GuidEqualityComparer<Operation>()).Select(i => i.Id));

        protected override IEnumerable<Operation> ConvertToEntities(IEnumerable<ActivityDto> importedEntitiesDto)
        {
            var entities = new List<Operation>();

            foreach (var dto in importedEntitiesDto)
            {
                var entity = new Operation()
                {
                    Id = dto.Guid,
                    PhId = dto.PohodaId,
                    Code = dto.Code,
                    Name = dto.Name
                };
                entities.Add(entity);
            }

            ImportedEntities = entities;

            return entities;
        }

        protected override async Task AfterProcessImport()
        {
            await base.AfterProcessImport();

            // Stays null when the user has no default activity or it is not in the repository,
            // which clears the company's operation.
            int? operation = null;
            // set operation because we don't have interface for it
            var currentUserOperationGuid = MphUserProvider.CurrentUser?.DefaultActivityGuid;
            if (currentUserOperationGuid != null)
            {
                var activityHoldingCurrentOperation = Repository.Get(currentUserOperationGuid.Value);
                if (activityHoldingCurrentOperation != null)
                {
                    operation = activityHoldingCurrentOperation.PhId;
                }
            }

            // Example: the company holds 5 and the activity's PhId is 5, so nothing is written; a
            // PhId of 7 updates and saves the company.
            if (CompanyCacheProvider.ActiveCompany.Operation != operation)
            {
                CompanyCacheProvider.ActiveCompany.Operation = operation;
                ContainerProvider.Resolve<CompanyRepository>().InsertOrUpdate(CompanyCacheProvider.ActiveCompany);
            }
        }
    }
}
