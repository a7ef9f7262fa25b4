/*
 * GET request listing Guids of deleted issue slips, with an optional ModifiedDate.
 */
using ServiceStack;

namespace ralsaLio.Api.Models.Requests.GetDeletedEntities
{
    [Route("/issueslip/deleted")]
    public class GetDeletedIssueSlipsRequestDto : GetDeletedEntitiesRequestDtoBase
    {
    }
}
