/*
 * GET request listing Guids of deleted item templates, with an optional ModifiedDate.
 */
namespace ralsaLio.Api.Models.Requests.GetDeletedEntities
{
    using ServiceStack;

    [Route("/itemtemplate/deleted")]
    public class GetDeletedItemTemplatesRequestDto : GetDeletedEntitiesRequestDtoBase
    {
    }
}
