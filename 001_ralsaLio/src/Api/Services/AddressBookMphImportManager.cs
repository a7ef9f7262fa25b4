/*
 * Imports business partners from the server through the base import flow, converting each DTO to
 * an entity with the factory. Progress is reported with a running count of saved entities. Reports
 * are throttled to one per 100 ms window, except when the count is zero, and a final report is
 * sent after the import. A date-free fetch is forced whenever any non-deleted partner has an
 * undefined sync status.
 */
using ralsaLio.Api.Factories;
using ralsaLio.Api.Models;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services
{
    public class AddressBookMphImportManager : MphImportManagerWithRepositoryBase<BusinessPartner, BusinessPartnerDto, BusinessPartnerRepository>
    {
        private IBusinessPartnerApiService apiService;
        private int savedEntitiesCount;
        protected IBusinessPartnerApiService ApiService => apiService ?? (apiService = ContainerProvider.Resolve<IBusinessPartnerApiService>());
        protected override string ProgressMessage
        {
            get
            {
                string message = Strings.SynchronizationOfAddressBook;
                if (SavedEntitiesCount > 0)
                {
                    // For example, 1234 saved entities add a new line reading "(1,234)" under
                    // en-US formatting, because N0 uses the current culture's grouping.
                    message += Environment.NewLine + $"({SavedEntitiesCount:N0})";
                }
                return message;
            }
        }

        private IProgress<string> Progress { get; set; }
        private int SavedEntitiesCount
        {
            get => savedEntitiesCount;
            set
            {
                if (savedEntitiesCount != value)
                {
                    savedEntitiesCount = value;
                    // The first change reports and starts a 100 ms delay. A change made after that
                    // delay has completed reports again and starts a new one. Changes inside the
                    // window only update the count.
                    if (ProgressBlocker == null ||
                        ProgressBlocker.Status == TaskStatus.RanToCompletion ||
                        savedEntitiesCount == 0)
                    {
                        Progress.Report(ProgressMessage);
                        ProgressBlocker = Task.Delay(100);
                    }
                }
            }
        }

        private Task ProgressBlocker { get; set; }

        protected override AgendaType AgendaType => AgendaType.AddressBook;

        protected override void BeforeProcessImport(IProgress<string> progressMessage)
        {
            // Progress must be set before SaveEntity runs, because the count setter calls
            // Progress.Report directly and would throw on null.
            Progress = progressMessage;
            base.BeforeProcessImport(progressMessage);
        }

        protected override async Task AfterProcessImport()
        {
            await base.AfterProcessImport();
            // This final report shows the last count, which throttling may have skipped.
            Progress.Report(ProgressMessage);
        }
        protected override async Task SaveEntity(BusinessPartner entity)
        {
            await base.SaveEntity(entity);
            ++SavedEntitiesCount;
        }

        protected override async Task<IEnumerable<BusinessPartnerDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            // When any non-deleted partner has an undefined sync status, date is cleared so the
            // request is made without a date.
            if (Repository.ExistsNonDeletedBusinessPartnerWithUndefinedMphSyncStatus())
            {
                date = null;
            }

            IEnumerable<BusinessPartnerDto> result = await ApiService.GetBusinessPartners(date, take, skip);
            // SynchronizationTime takes the server time of the last response, read right after
            // this fetch.
            SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;
            return result;
        }

        protected override async Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
        {
            return await ApiService.GetDeletedBusinessPartners(date);
        }
        /// <summary>
        /// Each DTO goes through the factory's single-argument conversion, and the output keeps the
        /// input order.
        /// </summary>
        protected override IEnumerable<BusinessPartner> ConvertToEntities(IEnumerable<BusinessPartnerDto> importedEntitiesDto)
        {
            var entities = new List<BusinessPartner>();
            var factory = ContainerProvider.Resolve<IMphGenericFactory<BusinessPartner, BusinessPartnerDto>>();
            foreach (var dto in importedEntitiesDto)
            {
                entities.Add(factory.ConvertToDbEntity(dto));
            }
            return entities;
        }
    }
}
