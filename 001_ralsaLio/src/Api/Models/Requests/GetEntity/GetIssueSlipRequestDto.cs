/*
 * GET request for one issue slip, whose Guid fills the {guid} route segment.
 */
namespace ralsaLio.Api.Models.Requests.GetEntity
{
    using Documents.IssueSlip;
    using ServiceStack;

    [Route("/issueslip/{guid}")]
    public class GetIssueSlipRequestDto : GetEntityRequestDtoBase<IssueSlipDto>
    {
    }
}
