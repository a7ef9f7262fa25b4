/*
 * GET request listing Guids of deleted sale vouchers, with an optional ModifiedDate.
 */
using ServiceStack;

namespace ralsaLio.Api.Models.Requests.GetDeletedEntities
{
    [Route("/salevoucher/deleted")]
    public class GetDeletedSaleVouchersRequestDto : GetDeletedEntitiesRequestDtoBase
    {
    }
}
