/*
 * GET request listing Guids of deleted numerical series, with an optional ModifiedDate.
 */
namespace ralsaLio.Api.Models.Requests.GetDeletedEntities
{
    using ServiceStack;

    [Route("/numericalserie/deleted")]
    public class GetDeletedNumericalSeriesRequestDto : GetDeletedEntitiesRequestDtoBase
    {
    }
}
