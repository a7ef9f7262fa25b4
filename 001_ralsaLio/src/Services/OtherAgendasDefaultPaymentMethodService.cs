/*
 * Supplies the specifics the base default-payment-method logic needs for other agendas: the
 * application property key, the invoicing field in company creation data, and the active company's
 * payment type number.
 */
using ralsaLio.Api.Models;
using ralsaLio.Models;
using ralsaLio.Utils;
using System;

namespace ralsaLio.Services
{
    public class OtherAgendasDefaultPaymentMethodService : DefaultPaymentMethodServiceBase
    {
        protected override string ApplicationPropertyKey
        {
            get
            {
                return "OtherAgendasDefaultPaymentMethodId";
            }
        }

        protected override Guid GetPaymentMethodGuidFromCompanyCreationInfoDto(CompanyCreationInfoDto dto)
        {
            return dto.CompanyInvoicing.DefaultPaymentTypeGuid;
        }

        protected override int? GetPaymentMethodPhId()
        {
            // This reads the same company field as the sale voucher variant.
            return CompanyCacheProvider.ActiveCompany.DefaultPaymentType;
        }
    }
}
