/*
 * DELETE request for one issue slip; the route's {guid} segment binds to Guid.
 */
namespace ralsaLio.Api.Models.Requests.DeleteEntity
{
    using GetEntity;
    using ServiceStack;

    [Route("/issueslip/{guid}")]
    public class DeleteIssueSlipRequestDto : DeleteEntityRequestDtoBase
    {
    }
}
