/*
 * Imports payment methods only when the server's payment-type change time is later than this
 * agenda's last recorded sync, or when no sync has been recorded. IsSyncNeeded carries that
 * decision from GetEntitiesFromMph to SaveEntities, so the two must run on the same instance in
 * that order. SaveEntities compares the incoming methods with the stored Ids. It inserts new ones,
 * updates existing ones and marks missing ones deleted, all in one transaction.
 * GetDeletedEntitiesFromMph therefore returns nothing.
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
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using Velsara.Common.Util;

namespace ralsaLio.Api.Services
{
    public class PaymentMethodMphImportManager : MphImportManagerWithRepositoryBase<PaymentMethod, PaymentMethodDto, PaymentMethodRepository>
    {
        /// <summary>
        /// Only ever set to true; once set, it stays set for the life of this instance.
        /// </summary>
        private bool IsSyncNeeded { get; set; }

        private IGeneralListApiService apiService;
        protected IGeneralListApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IGeneralListApiService>());

        protected override string ProgressMessage => Resources.Strings.SynchronizationOfPaymentMethods;

        protected override AgendaType AgendaType => AgendaType.PaymentMethod;

        protected override async Task<IEnumerable<PaymentMethodDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            IEnumerable<PaymentMethodDto> paymentMethodDtos = null;

            // Import only when changed
            var lastChanges = await ApiService.GetPaymentTypeLastChanges();
            // When the API returns no change info, nothing is downloaded and IsSyncNeeded is left
            // unchanged.
            if (lastChanges != null)
            {
                var lastSync = SynchronizationHistoryRepository.GetLastSyncDate(AgendaType);
                if (lastSync == null)
                {
                    IsSyncNeeded = true;
                }
                else
                {
                    // Both sides are converted to UTC before comparing. Example: a change at 10:00
                    // UTC and a last sync at 09:00 UTC triggers a sync. A null PaymentType makes
                    // the lifted comparison false, so no sync happens.
                    var changed = lastChanges.PaymentType?.ToUniversalTime();
                    if (changed > lastSync.Value.ToUniversalTime())
                    {
                        IsSyncNeeded = true;
                    }
                }

                if (IsSyncNeeded)
                {
                    paymentMethodDtos = await ApiService.GetPaymentMethods();
                    SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;
                }
            }

            // Never returns null; when no sync is needed the result is empty.
            return paymentMethodDtos ?? Enumerable.Empty<PaymentMethodDto>();
        }

        protected override Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            return Task.FromResult(Enumerable.Empty<Guid>());
        }

        protected override IEnumerable<PaymentMethod> ConvertToEntities(IEnumerable<PaymentMethodDto> importedEntitiesDto)
        {
            var entities = new List<PaymentMethod>();

            foreach (var dto in importedEntitiesDto)
            {
                var entity = new PaymentMethod()
                {
                    Id = dto.Guid,
                    Name = dto.Name,
                    PaymentType = PaymentMethodHelper.GetPaymentType(dto.GeneralPaymentTypeCode),
                    UseInOtherAgendas = dto.IsUsedInOtherAgendas,
                    UseInSales = dto.IsUsedInSaleVoucher,
                    Text = dto.Description,
                    PhId = dto.PohodaId ?? -1,
                    Eet = dto.IsIncludedInEet,
                    TicketValue = dto.TicketValue
                };
                entities.Add(entity);
            }

            return entities;
        }

        protected override Task SaveEntities(IEnumerable<PaymentMethod> entities)
        {
            // When no sync is needed, entities are not saved even if some are passed in.
            if (!IsSyncNeeded)
                return Task.CompletedTask;

            var allIds = Repository.GetAllIds().Select(guidHolder => guidHolder.Guid);

            // Keyed by Id against all stored Ids; the result is used as new items to insert,
            // updated items whose Current value is written, and removed items.
            var changes = entities.DetermineChangesFrom(allIds, e => e.Id, g => g);

            Repository.DoInTransaction(() =>
            {
                Repository.InsertAll(changes.NewItems, true);
                Repository.UpdateAll(changes.UpdatedItems.Select(i => i.Current));

                // Removed methods go through MarkDeletedEntities instead of being deleted from the
                // repository here.
                if (changes.RemovedItems.Any())
                {
                    MarkDeletedEntities(changes.RemovedItems);
                }
            });

            return Task.CompletedTask;
        }
    }
}
