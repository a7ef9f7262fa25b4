/*
 * Static shortcuts to the CompanyCache in the app container. Each member resolves the cache again
 * on every access.
 */
using System;
using Unity;
using ralsaLio.Models;
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Utils
{
    public class CompanyCacheProvider
    {
        public static CompanyCache CompanyCache
        {
            get
            {
                // Returns null before the container exists or before CompanyCache is registered.
                // The members that use ?. then yield null as well.
                if (ContainerProvider.Container == null || !ContainerProvider.Container.IsRegistered<CompanyCache>())
                {
                    return null;
                }

                return ContainerProvider.Container.Resolve<CompanyCache>();
            }
        }

        public static Company ActiveCompany => CompanyCache?.ActiveCompany;

        public static Settings Settings => CompanyCache?.Settings;

        public static Printer Printer => CompanyCache.Printer;

        public static Guid? SaleVouchersDefaultPaymentId => CompanyCache?.SaleVouchersDefaultPaymentId;
        
        public static Guid? OtherAgendasDefaultPaymentId => CompanyCache?.OtherAgendasDefaultPaymentId;
    }
}
