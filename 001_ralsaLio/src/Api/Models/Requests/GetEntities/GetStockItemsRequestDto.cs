/*
 * Paged GET request listing item templates with selling prices as StockItemDto items.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using ServiceStack;

    [Route("/itemtemplate/withsellingprices")]
    public class GetStockItemsRequestDto : GetEntitiesRequestDtoBase<StockItemDto>
    {
    }
}
