/*
 * Paged GET request listing the company's centres as CentreDto items.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using ServiceStack;

    [Route("/company/centre")]
    public class GetCentresRequestDto : GetEntitiesRequestDtoBase<CentreDto>
    {
    }
}
