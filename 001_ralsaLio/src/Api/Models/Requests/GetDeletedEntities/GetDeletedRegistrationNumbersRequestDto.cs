/*
 * GET request listing Guids of deleted registration numbers, with an optional ModifiedDate.
 */
namespace ralsaLio.Api.Models.Requests.GetDeletedEntities
{
    using ServiceStack;
    
    [Route("/registrationnumber/deleted")]
    public class GetDeletedRegistrationNumbersRequestDto : GetDeletedEntitiesRequestDtoBase
    {
    }
}
