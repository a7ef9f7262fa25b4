/*
 * Serves sale vouchers through the document base, naming SaleVoucherDeleted as the
 * deleted-document code.
 */
using ralsaLio.Api.Models.Documents.SaleVoucher;

namespace ralsaLio.Api.Services.DocumentApiServices
{
    public class SaleVoucherApiService : DocumentApiServiceBase<SaleVoucherDto, SaleVoucherItemDto>
    {
        public override ErrorCode DeletedDocumentErrorCode => ErrorCode.SaleVoucherDeleted;
    }
}
