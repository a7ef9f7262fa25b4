/*
 * GET request for one sale voucher, whose Guid fills the {guid} route segment.
 */
namespace ralsaLio.Api.Models.Requests.GetEntity
{
    using Documents.SaleVoucher;
    using ServiceStack;

    [Route("/salevoucher/{guid}")]
    public class GetSaleVoucherRequestDto : GetEntityRequestDtoBase<SaleVoucherDto>
    {
    }
}
