/*
 * Paged GET request listing the company's activities as ActivityDto items.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using ServiceStack;

    [Route("/company/activity")]
    public class GetActivitiesRequestDto : GetEntitiesRequestDtoBase<ActivityDto>
    {
    }
}
