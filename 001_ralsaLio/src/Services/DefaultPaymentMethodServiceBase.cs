/*
 * Keeps the default payment method id in an application property under a subclass key, writing it
 * only when the value changes. For the cache it answers from that property first. Otherwise it
 * looks the method up by a subclass-supplied number in the repository, and returns null when both
 * fail.
 */
using System;
using ralsaLio.AppProperties;
using ralsaLio.Api.Models;
using ralsaLio.Utils.Attributes;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;

namespace ralsaLio.Services
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public abstract class DefaultPaymentMethodServiceBase
    {
        protected abstract string ApplicationPropertyKey { get; }

        protected abstract Guid GetPaymentMethodGuidFromCompanyCreationInfoDto(CompanyCreationInfoDto dto);

        protected abstract int? GetPaymentMethodPhId();

        public void SetMphDefaultPaymentMethodGuid(CompanyCreationInfoDto companyCreationInfoDto)
        {
            var mphPaymentMethodGuid = GetPaymentMethodGuidFromCompanyCreationInfoDto(companyCreationInfoDto);
            var savedPaymentMethodGuid = GetPaymentMethodGuidFromAppProperty();
            // The property is saved only when the id from the DTO differs from the stored one,
            // which spares a redundant write.
            if (mphPaymentMethodGuid != savedPaymentMethodGuid)
            {
                ApplicationProperty.SavePropertyValue(ApplicationPropertyKey, mphPaymentMethodGuid, true);
            }
        }

        public Guid? GetDefaultPaymentMethodGuidForCache()
        {
            Guid? guid = GetPaymentMethodGuidFromAppProperty();
            if (guid != null)
            {
                return guid.Value;
            }
            
            // The fallback runs only when no id is stored. A number from the subclass is looked
            // up, and null comes back if the subclass gives none or the repository finds no match.
            int? phId = GetPaymentMethodPhId();
            if (phId is { } v)
            {
                return ContainerProvider
                    .Resolve<PaymentMethodRepository>()
                    .GetPaymentMethodIdAndPhId(v)
                    ?.Id;
            }
            
            return null;
        }

        private Guid? GetPaymentMethodGuidFromAppProperty()
        {
            return ApplicationProperty.GetPropertyValue<Guid>(ApplicationPropertyKey);
        }
    }
}
