/*
 * Paged GET request for numerical series from the offline route, carrying the DocumentType they
 * belong to.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using Constants;
    using ServiceStack;

    [Route("/numericalserie/offline")]
    public class GetNumericalSeriesRequestDto : GetEntitiesRequestDtoBase<NumericalSeriesDto>
    {
        public NumericalSeriesDocumentType DocumentType { get; set; }
    }
}
