/*
 * DELETE request for one sale voucher; the route's {guid} segment binds to Guid.
 */
namespace ralsaLio.Api.Models.Requests.DeleteEntity
{
    using ServiceStack;
    using GetEntity;

    [Route("/salevoucher/{guid}")]
    public class DeleteSaleVoucherRequestDto : DeleteEntityRequestDtoBase
    {
    }
}
