/*
 * GET request listing Guids of deleted business partners, with an optional ModifiedDate.
 */
namespace ralsaLio.Api.Models.Requests.GetDeletedEntities
{
    using ServiceStack;

    [Route("/businesspartner/deleted")]
    public class GetDeletedBusinessPartnersRequestDto : GetDeletedEntitiesRequestDtoBase
    {
    }
}
