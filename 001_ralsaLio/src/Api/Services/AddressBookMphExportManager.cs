/*
 * Pushes local business partner changes and deletions to the server one record at a time.
 * SendChanges gathers the repository's document-used list plus non-deleted partners marked New or
 * Changed, then awaits SendChange for each in turn. SendChange converts the entity to a DTO and
 * saves it, updates the record-count limits from any warning info, and writes the returned state
 * back to the repository. SendDeletes and SendDelete follow the same pattern for records marked
 * DeletedOnClient, setting them to Deleted once the server accepts the delete.
 */
using ralsaLio.Api.Factories;
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.AdditionalInformation;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Services.RecordCountService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services
{
    public class AddressBookMphExportManager : MphSynchronizationManagerBase
    {
        private IBusinessPartnerApiService apiService;
        protected override string ProgressMessage { get; }
        protected override Constants.Xml.AgendaType AgendaType => Constants.Xml.AgendaType.AddressBook;
        /// <summary>
        /// Resolved from the container on first use and cached in the field for every later call.
        /// </summary>
        private IBusinessPartnerApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IBusinessPartnerApiService>());

        public async Task SendChanges()
        {
            var intList = ContainerProvider.Resolve<BusinessPartnerRepository>().GetNewAndDeletedBusinessPartnersUsedOnDocument();
            // AddRange appends without removing duplicates, so a partner returned by both queries
            // is sent once for each time it appears.
            intList.AddRange(ContainerProvider.Resolve<BusinessPartnerRepository>().GetQuery(DeletedRecord.Without)
                .Where(i => i.MphSyncStatus == MphSyncStatus.New ||
                            i.MphSyncStatus == MphSyncStatus.Changed)
                .ToList());

            if (intList.Any())
            {
                foreach (var entity in intList)
                {
                    // Sends are awaited one after another, so each save finishes before the next
                    // begins, and an exception from any one of them stops the loop.
                    await SendChange(entity).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// resolveException is called only for unsuccessful responses. When it is null, a failed
        /// save leaves the entity untouched and nothing further happens.
        /// </summary>
        public async Task SendChange(BusinessPartner businessPartner, Func<MphResponse<BusinessPartnerDto>, Task> resolveException = null)
        {
            var factory = ContainerProvider.Resolve<IMphGenericFactory<BusinessPartner, BusinessPartnerDto>>();
            var dto = factory.ConvertToDto(businessPartner);
            var response = await ApiService.SaveBusinessPartner(dto);

            if (response.Successful)
            {
                // The first AgendaRecordLimitWarningInfo in the result's additional info, if one
                // exists, supplies the current and maximum counts to the record count service.
                var yearlyItemCountInfo = response.Result.AdditionalInfoList.FirstOrDefault(info => info is AgendaRecordLimitWarningInfo) as AgendaRecordLimitWarningInfo;

                if (yearlyItemCountInfo != null)
                {
                    ContainerProvider
                        .Resolve<IAgendaRecordCountService<BusinessPartner>>()
                        .SetNewAgendaRecordCountFromApi(yearlyItemCountInfo.Data.CurrentCount, yearlyItemCountInfo.Data.MaxCount);
                }


                var responseResult = response.Result;
                // The factory builds the entity to store from both the returned DTO and the
                // original partner, and the repository then updates it.
                var entity = factory.ConvertToDbEntity(responseResult, businessPartner);

                ContainerProvider.Resolve<BusinessPartnerRepository>().Update(entity);
            }
            else if (resolveException != null)
            {
                await resolveException(response);
            }
        }

        public async Task SendDeletes()
        {
            // Deleted records have to be included in this query, because the partners to send are
            // chosen by their DeletedOnClient status.
            var intList = ContainerProvider.Resolve<BusinessPartnerRepository>().GetQuery(DeletedRecord.With)
                .Where(i => i.MphSyncStatus == MphSyncStatus.DeletedOnClient)
                .ToList();

            foreach (var entity in intList)
            {
                await SendDelete(entity).ConfigureAwait(false);
            }
        }

        public async Task SendDelete(BusinessPartner businessPartner, Func<MphException, Task> resolveException = null)
        {
            // A null result from the delete call means it succeeded, so the partner is marked
            // Deleted and persisted. Any other result has its message logged and is passed to
            // resolveException when one is given.
            var exception = await ApiService.DeleteBusinessPartner(businessPartner.Id);
            if (exception == null)
            {
                businessPartner.MphSyncStatus = MphSyncStatus.Deleted;
                ContainerProvider.Resolve<BusinessPartnerRepository>().Update(businessPartner);
            }
            else
            {
                ExceptionService.LogException(new Exception(exception.Message));
                if (resolveException != null)
                {
                    await resolveException(exception);
                }
            }
        }
    }
}
