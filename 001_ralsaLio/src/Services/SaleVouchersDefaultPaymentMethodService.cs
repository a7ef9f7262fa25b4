/*
 * Supplies the specifics the base default-payment-method logic needs for sale vouchers: the
 * application property key, the voucher-specific invoicing field in company creation data, and the
 * active company's payment type number.
 */
using ralsaLio.Api.Models;
using ralsaLio.Models;
using ralsaLio.Utils;
using System;

namespace ralsaLio.Services
{
    public class SaleVouchersDefaultPaymentMethodService : DefaultPaymentMethodServiceBase
    {
        protected override string ApplicationPropertyKey
        {
            get
            {
                return "SaleVouchersDefaultPaymentMethodId";
            }
        }

        protected override Guid GetPaymentMethodGuidFromCompanyCreationInfoDto(CompanyCreationInfoDto dto)
        {
            return dto.CompanyInvoicing.DefaultPaymentTypeForSaleVoucherGuid;
        }

        protected override int? GetPaymentMethodPhId()
        {
            // This reads the same company field as the other agendas variant.
            return CompanyCacheProvider.ActiveCompany.DefaultPaymentType;
        }
    }
}
