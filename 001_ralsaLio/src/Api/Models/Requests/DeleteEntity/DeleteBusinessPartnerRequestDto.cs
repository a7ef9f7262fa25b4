/*
 * DELETE request for one business partner, whose Guid fills the {guid} route segment.
 */
namespace ralsaLio.Api.Models.Requests.DeleteEntity
{
    using ServiceStack;

    [Route("/businesspartner/{guid}")]
    public class DeleteBusinessPartnerRequestDto : DeleteEntityRequestDtoBase
    {
    }
}
