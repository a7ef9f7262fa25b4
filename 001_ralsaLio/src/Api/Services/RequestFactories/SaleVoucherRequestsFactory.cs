/*
 * Supplies the sale voucher versions of the five document request DTOs by returning the matching
 * sale voucher request class from each factory method. Callers holding the base factory type get
 * sale voucher requests without naming those classes.
 */
using ralsaLio.Api.Models.Documents.SaleVoucher;
using ralsaLio.Api.Models.Requests.DeleteEntity;
using ralsaLio.Api.Models.Requests.GetDeletedEntities;
using ralsaLio.Api.Models.Requests.GetEntities;
using ralsaLio.Api.Models.Requests.GetEntity;
using ralsaLio.Api.Models.Requests.PutEntity;

namespace ralsaLio.Api.Services.RequestFactories
{
    public class SaleVoucherRequestsFactory : DocumentRequestsFactoryBase<SaleVoucherDto, SaleVoucherItemDto>
    {
        /// <summary>
        /// Each factory method builds a fresh instance on every call, so one caller's request data
        /// never reaches another caller's request.
        /// </summary>
        public override GetEntityRequestDtoBase<SaleVoucherDto> CreateGetDocumentRequestDto()
        {
            return new GetSaleVoucherRequestDto();
        }

        public override GetDocumentsRequestDtoBase<SaleVoucherDto, SaleVoucherItemDto> CreateGetDocumentsRequestDto()
        {
            return new GetSaleVouchersRequestDto();
        }

        public override GetDeletedEntitiesRequestDtoBase CreateGetDeletedDocumentsRequestDto()
        {
            return new GetDeletedSaleVouchersRequestDto();
        }

        public override PutEntityRequestDtoBase<SaleVoucherDto> CreatePutDocumentRequestDto()
        {
            return new PutSaleVoucherRequestDto();
        }

        public override DeleteEntityRequestDtoBase CreateDeleteDocumentRequestDto()
        {
            return new DeleteSaleVoucherRequestDto();
        }
    }
}
