/*
 * PUT request sending one issue slip wrapped in RequestData.
 */
namespace ralsaLio.Api.Models.Requests.PutEntity
{
    using Documents.IssueSlip;
    using ServiceStack;

    [Route("/issueslip")]
    public class PutIssueSlipRequestDto : PutEntityRequestDtoBase<IssueSlipDto>
    {
    }
}
