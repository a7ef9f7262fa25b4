/*
 * Paged GET request listing sale vouchers of the numerical series whose Guid fills the route's
 * {guid} segment.
 */
namespace ralsaLio.Api.Models.Requests.GetEntities
{
    using Documents.SaleVoucher;
    using ServiceStack;

    [Route("/salevoucher/bydocumentnumericalseries/{guid}")]
    public class GetSaleVouchersRequestDto : GetDocumentsRequestDtoBase<SaleVoucherDto, SaleVoucherItemDto>
    {
    }
}
