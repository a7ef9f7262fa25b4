/*
 * Paged GET request listing issue slips of the numerical series whose Guid fills the route's
 * {guid} segment.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using Documents.IssueSlip;
    using ServiceStack;

    [Route("/issueslip/bydocumentnumericalseries/{guid}")]
    public class GetIssueSlipsRequestDto : GetDocumentsRequestDtoBase<IssueSlipDto, IssueSlipItemDto>
    {
    }
}
