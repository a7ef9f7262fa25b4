/*
 * PUT request that sets the next document number of one numerical series for a given date and
 * returns the numerical series.
 */
namespace ralsaLio.Api.Models.Requests.NumericalSerie
{
    using System;
    using ServiceStack;

    [Route("/numericalserie/nextdocumentnumber")]
    public class PutNextDocumentNumberRequestDto : IReturn<NumericalSeriesDto>, IPut
    {
        public Guid NumericalSerieDocumentGuid { get; set; }

        public DateTimeOffset Date { get; set; }

        public int NextDocumentNumber { get; set; }
    }
}
