/*
 * Sends numerical-series requests through the inherited helpers. GetEntities and
 * GetDeletedEntities fetch the change-date lists; SendRequest handles the single-record calls.
 * GetNumericalSerieOnline asks the server for the series valid on a date, and
 * IncreaseNumericalSerie uploads a local series' counter and gets the server's series back. No
 * state is held between calls.
 */
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Requests.GetDeletedEntities;
using ralsaLio.Api.Models.Requests.GetEntities;
using ralsaLio.Api.Models.Requests.NumericalSerie;
using ralsaLio.Api.Services.ApiServices.Interfaces;
using ralsaLio.Constants;
using ralsaLio.Models;
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.ApiServices
{
    /// <summary>
    /// Numerical series calls: the online series for a date, the offline lists, the devices with
    /// their series and the upload of a local counter.
    /// </summary>
    public class NumericalSeriesApiService : ApiServiceBase, INumericalSeriesApiService
    {
        public async Task<IEnumerable<DeviceWithNumericalSeriesDto>> GetDevicesWithNumericalSeries(CancellationToken cancellationToken = default)
        {
            // The method is async because DeviceWithNumericalSeriesListDto derives from List.
            // Awaiting unwraps the list so it can be returned as IEnumerable; a Task of the list
            // type cannot be converted to that task type directly.
            return await SendRequest((IReturn<DeviceWithNumericalSeriesListDto>)new GetDevicesWithNumericalSeriesRequestDto(), cancellationToken).ConfigureAwait(false);
        }

        public Task<NumericalSeriesDto> GetNumericalSerieOnline(DateTime date, NumericalSeriesDocumentType documentType, CancellationToken cancellationToken = default)
        {
            // The date goes out as a plain DateTime, without the offset that the list calls carry,
            // together with the document type whose series is wanted.
            GetNumericalSerieRequestDto getNumericalSerieRequestDto = new GetNumericalSerieRequestDto()
            {
                Date = date,
                DocumentType = documentType
            };

            return SendRequest((IReturn<NumericalSeriesDto>)getNumericalSerieRequestDto, cancellationToken);
        }

        public Task<IEnumerable<NumericalSeriesDto>> GetNumericalSeries(DateTimeOffset? modifiedDate, NumericalSeriesDocumentType documentType, CancellationToken cancellationToken = default)
        {
            GetNumericalSeriesRequestDto getNumericalSeriesRequestDto = new GetNumericalSeriesRequestDto()
            {
                ModifiedDate = modifiedDate,
                DocumentType = documentType
            };

            // This list is filtered by document type. The deleted series, by contrast, come back
            // for all types at once and as bare guids.
            return GetEntities(getNumericalSeriesRequestDto, cancellationToken);
        }

        public Task<List<Guid>> GetDeletedNumericalSeries(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default)
        {
            return GetDeletedEntities(new GetDeletedNumericalSeriesRequestDto() { ModifiedDate = modifiedDate }, cancellationToken);
        }

        /// <summary>
        /// Sends the series' DocumentNumberOrder, the order its next document would take, as the
        /// server's next document number.
        /// </summary>
        public Task<NumericalSeriesDto> IncreaseNumericalSerie(NumericalSeriesMph numericalSerie, DateTimeOffset date, CancellationToken cancellationToken = default)
        {
            // The local series' Id is what names the series to the server. For example, a series
            // whose DocumentNumberOrder is 15 sends 15 as NextDocumentNumber.
            PutNextDocumentNumberRequestDto putNextDocumentNumberRequestDto = new PutNextDocumentNumberRequestDto()
            {
                NumericalSerieDocumentGuid = numericalSerie.Id,
                Date = date,
                NextDocumentNumber = numericalSerie.DocumentNumberOrder
            };

            return SendRequest((IReturn<NumericalSeriesDto>)putNextDocumentNumberRequestDto, cancellationToken);
        }
    }
}
