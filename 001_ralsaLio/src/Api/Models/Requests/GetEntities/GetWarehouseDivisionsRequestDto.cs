/*
 * Paged GET request to /storage listing warehouse divisions as WarehouseDivisionDto items.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using ServiceStack;
    
    [Route("/storage")]
    public class GetWarehouseDivisionsRequestDto : GetEntitiesRequestDtoBase<WarehouseDivisionDto>
    {
    }
}
