/*
 * Imports numerical series for every document type from the API into the local repository, after
 * first pushing the counters of locally active offline series to the server. For each document
 * type, BeforeProcessImport takes the active series that is not online and looks for a matching
 * series in this installation's device list from the API. If the local counter is higher, it sends
 * it to the server. If there is no match, it sets IgnoreLastSynchronizationTime, so
 * GetEntitiesFromMph downloads without a date filter. GetEntitiesFromMph records the returned
 * Guids so that GetDeletedEntitiesFromMph never reports a series that was just downloaded.
 * SaveEntities stops an offline series' counter from moving backwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Api.Models;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Utils;
using Velsara.Common.Util;

namespace ralsaLio.Api.Services
{
    public class NumericalSeriesMphImportManager : MphImportManagerWithRepositoryBase<NumericalSeriesMph, NumericalSeriesDto, NumericalSeriesMphRepository>
    {
        /// <summary>
        /// Holds the Guids from the latest GetEntitiesFromMph call and is replaced on each call;
        /// until that call runs it is empty, and GetDeletedEntitiesFromMph then filters nothing
        /// out.
        /// </summary>
        private IEnumerable<Guid> NsGuidsReturnedFromApi { get; set; } = Enumerable.Empty<Guid>();

        private INumericalSeriesApiService apiService;
        /// <summary>
        /// Resolved from the container on first access and reused for the life of this instance.
        /// </summary>
        protected INumericalSeriesApiService ApiService => apiService ?? (apiService = ralsaLio.Providers.ContainerProvider.Resolve<INumericalSeriesApiService>());

        protected override string ProgressMessage => Resources.Strings.SynchronizationOfNumericalSeries;

        protected override AgendaType AgendaType => AgendaType.NumericalSeries;

        /// <summary>
        /// Only ever set to true, by BeforeProcessImport; once set, every later download in this
        /// instance passes a null date.
        /// </summary>
        private bool IgnoreLastSynchronizationTime { get; set; }

        /// <summary>
        /// The device's series list from the API; null means it has not been fetched yet, and
        /// GetDeviceNumericalSeries fills it once.
        /// </summary>
        private List<DeviceNumericalSerieDto> DeviceNumericalSeries { get; set; }

        protected override Task SaveEntities(IEnumerable<NumericalSeriesMph> entities)
        {
            // All saves run inside one repository transaction, so the whole batch goes through a
            // single DoInTransactionAsync call.
            return Repository.DoInTransactionAsync(async () =>
            {
                foreach (var entity in entities)
                {
                    if (entity.IsOnline)
                    {
                        await SaveEntity(entity);
                    }
                    else
                    {
                        // For an offline series, a higher stored counter on the same device wins:
                        // stored 12 and incoming 10 with equal DeviceOrder keeps 12; a lower
                        // stored value or a different DeviceOrder lets the incoming value through.
                        // Online series are saved as received.
                        var entityInRepo = Repository.Get(entity.Id);
                        if (entityInRepo != null && entityInRepo.DocumentNumberOrder > entity.DocumentNumberOrder && entityInRepo.DeviceOrder == entity.DeviceOrder)
                            entity.DocumentNumberOrder = entityInRepo.DocumentNumberOrder;
                        await SaveEntity(entity);
                    }
                }
            });
        }

        protected override async Task<IEnumerable<NumericalSeriesDto>> GetEntitiesFromMph(DateTimeOffset? date, int take, int skip)
        {
            var numericalSeries = new List<NumericalSeriesDto>();
            var nsGuidsReturnedFromApi = new List<Guid>();
            // Makes one API request per enum value and stamps each returned item with the document
            // type it was requested for.
            foreach (var documentType in EnumHelper.GetEnumValuesAsList<NumericalSeriesDocumentType>())
            {
                var numercialSeriesByApi = (await ApiService.GetNumericalSeries(IgnoreLastSynchronizationTime ? null : date, documentType)).ToList();
                numercialSeriesByApi.ForEach(x => x.DocumentType = documentType);
                numericalSeries.AddRange(numercialSeriesByApi);
                nsGuidsReturnedFromApi.AddRange(numercialSeriesByApi.Select(i => i.NsDocumentGuid));
                // Overwritten on each pass, so it ends up holding the server time of the last
                // document type's response.
                SynchronizationTime = ContainerProvider.Resolve<IMphHttpClientProvider>().LastResponseServerTime;
            }

            NsGuidsReturnedFromApi = nsGuidsReturnedFromApi;
            return numericalSeries;
        }

        protected override async Task<IEnumerable<Guid>> GetDeletedEntitiesFromMph(DateTimeOffset? date)
            => (await ApiService.GetDeletedNumericalSeries(date)).Where(i => !NsGuidsReturnedFromApi.Contains(i)).ToList();

        protected override IEnumerable<NumericalSeriesMph> ConvertToEntities(IEnumerable<NumericalSeriesDto> importedEntitiesDto)
        {
            var entities = new List<NumericalSeriesMph>();

            foreach (var dto in importedEntitiesDto)
            {
                // Number and DocumentNumberOrder both take dto.DocumentNumberOrder; ValidFrom and
                // ValidTo keep only the DateTime part of the offset values.
                var entity = new NumericalSeriesMph()
                {
                    Id = dto.NsDocumentGuid,
                    DocumentNumberOrderFormat = dto.DocumentNumberOrderFormat,
                    DocumentNumberOrderLength = dto.DocumentNumberOrderLength,
                    UserOrder = dto.UserOrder,
                    DeviceOrder = dto.DeviceOrder,
                    DocumentNumberOrder = dto.DocumentNumberOrder,
                    Number = dto.DocumentNumberOrder,
                    MinimalDocumentNumber = dto.MinimalDocumentNumber,
                    DocumentNumber = dto.DocumentNumber,
                    PrefixNumber = dto.PrefixNumber,
                    SuffixNumber = dto.SuffixNumber,
                    SuffixNumberWithoutDocumentNumberOrder = dto.SuffixNumberWithoutDocumentNumberOrder,
                    ValidFrom = dto.ValidFrom.DateTime,
                    ValidTo = dto.ValidTo.DateTime,
                    IsOnline = dto.IsOnline,
                    IsFixed = dto.IsFixed,
                    DocumentType = dto.DocumentType
                };
                entities.Add(entity);
            }
            return entities;
        }

        /// <summary>
        /// Waits for the server calls to finish, so the counter upload and the
        /// IgnoreLastSynchronizationTime flag are in place before the download starts.
        /// </summary>
        protected override void BeforeProcessImport(IProgress<string> progressMessage)
        {
            base.BeforeProcessImport(progressMessage);
            // Task.Run followed by GetResult blocks the calling thread until every document type
            // has been handled, and any exception from the API calls is rethrown here.
            Task.Run(async () =>
            {
            // Finish offline NS only for active numerical series
            foreach (var nsDocumentType in EnumHelper.GetEnumValuesAsList<NumericalSeriesDocumentType>())
            {
                var offlineActiveNumericalSerie = GetOfflineActiveNumericalSerie(nsDocumentType);
                if (offlineActiveNumericalSerie != null)
                {
                    // if NS doesn't exist on API(not synced) - synchronization date will be set to null because of DownloadChanges - new entities wouldn't be downloaded
                    var nsOnApi = await GetMatchingOfflineNumericalSerieOnApi(offlineActiveNumericalSerie);
                    if (nsOnApi != null)
                    {
                        // Example: local counter 15 and server 12 sends the local series; an equal
                        // or lower local value sends nothing.
                        if (offlineActiveNumericalSerie.DocumentNumberOrder > nsOnApi.DocumentNumberOrder)
                            await SendNumericalSerie(offlineActiveNumericalSerie);
                    }
                    else
                    {
                        IgnoreLastSynchronizationTime = true;
                    }
                }
            }
            }).GetAwaiter().GetResult();
        }

        private async Task SendNumericalSerie(NumericalSeriesMph offlineActiveNumericalSerie)
        {
            // Sends the whole local entity stamped with the current local time.
            await ApiService.IncreaseNumericalSerie(offlineActiveNumericalSerie, DateTimeOffset.Now);
        }

        private NumericalSeriesMph GetOfflineActiveNumericalSerie(NumericalSeriesDocumentType documentType)
        {
            var numericalSerie = Repository.GetActiveNumericalSerie(DateTimeOffset.Now, documentType);
            // Returns null when no series is active now or the active one is online;
            // BeforeProcessImport then skips that document type.
            return numericalSerie != null && !numericalSerie.IsOnline ? numericalSerie : null;
        }

        private async Task<DeviceNumericalSerieDto> GetMatchingOfflineNumericalSerieOnApi(NumericalSeriesMph offlineActiveNumericalSerie)
            =>  (await GetDeviceNumericalSeries())
                .Where(i => i.DocumentType == (int) offlineActiveNumericalSerie.DocumentType 
                    && i.DeviceOrder == offlineActiveNumericalSerie.DeviceOrder 
                    && i.UserOrder == offlineActiveNumericalSerie.UserOrder 
                    && i.ValidFrom.Date == offlineActiveNumericalSerie.ValidFrom.Date 
                    && i.ValidTo.Date == offlineActiveNumericalSerie.ValidTo.Date)
                .FirstOrDefault();

        private async Task<List<DeviceNumericalSerieDto>> GetDeviceNumericalSeries()
        {
            // Fetched once per instance and reused for every document type. If no device has this
            // installation's Guid, an empty list is cached, so no lookup matches and
            // IgnoreLastSynchronizationTime gets set.
            if (DeviceNumericalSeries == null)
            {
                var deviceWithNs = (await ApiService.GetDevicesWithNumericalSeries()).FirstOrDefault(i => i.InstallationGuid.Equals(InstallationIdCache.InstallationId));
                DeviceNumericalSeries = deviceWithNs?.NumericalSeriesList ?? new List<DeviceNumericalSerieDto>();
            }
            return DeviceNumericalSeries;
        }
    }
}
