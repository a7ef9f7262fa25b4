/*
 * Declares remote operations on numerical series: listing devices with their series, fetching the
 * series valid for a date and document type, and fetching changed series or deleted ids since an
 * optional date. IncreaseNumericalSerie takes the local NumericalSeriesMph model and a date, and
 * returns the server DTO.
 */
using ralsaLio.Api.Models;
using ralsaLio.Constants;
using ralsaLio.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.ApiServices.Interfaces
{
    public interface INumericalSeriesApiService
    {
        Task<IEnumerable<DeviceWithNumericalSeriesDto>> GetDevicesWithNumericalSeries(CancellationToken cancellationToken = default);
        Task<NumericalSeriesDto> GetNumericalSerieOnline(DateTime date, NumericalSeriesDocumentType documentType, CancellationToken cancellationToken = default);
        Task<IEnumerable<NumericalSeriesDto>> GetNumericalSeries(DateTimeOffset? modifiedDate, NumericalSeriesDocumentType documentType, CancellationToken cancellationToken = default);
        Task<List<Guid>> GetDeletedNumericalSeries(DateTimeOffset? modifiedDate, CancellationToken cancellationToken = default);
        Task<NumericalSeriesDto> IncreaseNumericalSerie(NumericalSeriesMph numericalSerie, DateTimeOffset date, CancellationToken cancellationToken = default);
    }
}
