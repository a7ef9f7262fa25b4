/*
 * GET request for a single numerical series, chosen by document type and date.
 */
namespace ralsaLio.Api.Models.Requests.NumericalSerie
{
    using System;
    using Constants;
    using GetEntity;
    using ServiceStack;

    [Route("/numericalserie")]
    public class GetNumericalSerieRequestDto : IReturn<NumericalSeriesDto>, IGet
    {
        public NumericalSeriesDocumentType DocumentType { get; set; }

        /// <summary>
        /// A plain DateTime, unlike the DateTimeOffset used by PutNextDocumentNumberRequestDto.
        /// </summary>
        public DateTime Date { get; set; }
    }
}
