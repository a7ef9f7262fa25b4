/*
 * Rebuilds payment method accountings from scratch on each run. BeforeProcessImport empties the
 * repository, GetEntitiesFromMph downloads the full list regardless of date or paging, and
 * GetDeletedEntitiesFromMph reports nothing, since nothing old is left. ConvertToEntities turns
 * each accounting's cost centre Guid into that centre's PhId, using a lookup list that is read
 * once per instance.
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
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;

namespace ralsaLio.Api.Services
{
    public class PaymentMethodAccountingMphImportManager : MphImportManagerWithRepositoryBase<PaymentMethodAccounting, PaymentMethodAccountingDto, PaymentMethodAccountingRepository>
    {
        private IGeneralListApiService apiService;
        private List<IdPhIdHolder> costCenterIds;

        protected IGeneralListApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IGeneralListApiService>());

        protected override string ProgressMessage => Resources.Strings.SynchronizationOfPaymentMethodAccounting;

        protected override AgendaType AgendaType => AgendaType.PaymentMethodAccounting;

        /// <summary>
        /// Loaded from CostCenterRepository on first access and kept for the life of this instance.
        /// </summary>
        private List<IdPhIdHolder> CostCenterIds => costCenterIds ?? (costCenterIds = ContainerProvider.Resolve<CostCenterRepository>().GetCostCenterIdsAndPhIds().ToList());

        protected override void BeforeProcessImport(IProgress<string> progressMessage)
        {
            base.BeforeProcessImport(progressMessage);

            // payment accounting doesn't have delete
            // DateModified also doesn't seem reliable
            // so each time, we import all accounting, we'll remove all and insert everything
            Repository.DeleteAll();
        }

        protected override async Task<IEnumerable<PaymentMethodAccountingDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            var accountings = await ApiService.GetPaymentMethodAccountings();
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;

            return accountings;
        }

        protected override Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            // The repository was emptied in BeforeProcessImport, so there are no stale rows to
            // report.
            return Task.FromResult(Enumerable.Empty<Guid>());
        }

        protected override IEnumerable<PaymentMethodAccounting> ConvertToEntities(IEnumerable<PaymentMethodAccountingDto> importedEntitiesDto)
        {
            var entities = new List<PaymentMethodAccounting>();

            foreach (var accountingDto in importedEntitiesDto)
            {
                // PhId is fixed at -1 for every accounting.
                var entity = new PaymentMethodAccounting
                {
                    Id = accountingDto.Guid,
                    PhId = -1,
                    BankAccountId = accountingDto.BankAccountGuid,
                    PaymentMethodId = accountingDto.PaymentTypeGuid
                };

                if (accountingDto.CentreGuid != null)
                {
                    // SingleOrDefault throws if two cost centres share the Id. A null or unknown
                    // CentreGuid leaves Centre at its default.
                    var costCenter = CostCenterIds.SingleOrDefault(i => i.Id == accountingDto.CentreGuid.Value);
                    if (costCenter != null)
                        entity.Centre = costCenter.PhId;
                }

                entities.Add(entity);
            }

            return entities;
        }
    }
}
