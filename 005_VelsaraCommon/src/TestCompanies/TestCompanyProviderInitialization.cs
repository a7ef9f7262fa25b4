/*
 * Picks the locale-specific test company provider and maps the provider interface to it in the
 * shared container. This must run before anything resolves that interface, otherwise resolution
 * fails.
 */
using System;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Util;

namespace Velsara.Common.TestCompanies
{
    public static class TestCompanyProviderInitialization
    {
        public static void RegisterTypesToDependencyInjectionContainer(AlredorApplicationLocaleEnum applicationLocale)
        {
            RegisterTestCompanyProvider(applicationLocale);
        }

        private static void RegisterTestCompanyProvider(AlredorApplicationLocaleEnum applicationLocale)
        {
            switch (applicationLocale)
            {
                case AlredorApplicationLocaleEnum.Czech:
                    // This is a type mapping rather than a singleton, so the default container
                    // creates a new provider on each resolve.
                    AlredorDependencyContainerProvider.Container.RegisterType<ITestCompaniesProvider, CzTestCompaniesProvider>();
                    break;
                case AlredorApplicationLocaleEnum.Slovak:
                    AlredorDependencyContainerProvider.Container.RegisterType<ITestCompaniesProvider, SkTestCompaniesProvider>();
                    break;
                default:   
                    // Any locale other than Czech or Slovak stops registration with an exception.
                    throw new Exception("Unknown locale for registering test companies provider.");
            }
        }
    }
}
