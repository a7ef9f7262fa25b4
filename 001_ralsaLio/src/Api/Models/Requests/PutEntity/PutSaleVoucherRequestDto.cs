/*
 * PUT request sending one sale voucher wrapped in RequestData and returning it.
 */
namespace ralsaLio.Api.Models.Requests.PutEntity
{
    using Documents.SaleVoucher;
    using ServiceStack;

    [Route("/salevoucher")]
    public class PutSaleVoucherRequestDto : PutEntityRequestDtoBase<SaleVoucherDto>
    {
    }
}
