/*
 * GET request listing Guids of deleted selling prices, with an optional ModifiedDate.
 */
namespace ralsaLio.Api.Models.Requests.GetDeletedEntities
{
    using ServiceStack;

    [Route("/sellingprice/deleted")]
    public class GetDeletedSellingPricesRequestDto : GetDeletedEntitiesRequestDtoBase
    {
    }
}
