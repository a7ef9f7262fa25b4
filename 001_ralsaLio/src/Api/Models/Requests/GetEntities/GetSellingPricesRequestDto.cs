/*
 * Paged GET request listing selling prices as SellingPriceDto items.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using ServiceStack;

    [Route("/sellingprice")]
    public class GetSellingPricesRequestDto : GetEntitiesRequestDtoBase<SellingPriceDto>
    {
    }
}
