/*
 * Tests of the shared code that resolve services from the static container: the test-company check
 * for each locale, and how SimpleDependencyContainer chooses between a registered type and a
 * registered singleton.
 */
using System;
using Velsara.Common.Constants.Enums;
using Velsara.Common.TestCompanies;
using Velsara.Common.Util;
using Xunit;

namespace ralsaLio.Tests.Common
{
    [Collection(AlredorContainerCollection.Name)]
    public class CommonTests
    {
        [Theory]
        [InlineData(AlredorApplicationLocaleEnum.Czech, "999999", "12345678", "CZ00000019", true)]
        [InlineData(AlredorApplicationLocaleEnum.Czech, "999999", "12345678", "CZ00000020", false)]
        [InlineData(AlredorApplicationLocaleEnum.Czech, "777777", "36255789", "2020765512", false)]
        [InlineData(AlredorApplicationLocaleEnum.Slovak, "777777", "36255789", "2020765512", true)]
        public void DetectsTestCompaniesOfTheLocale(AlredorApplicationLocaleEnum locale, string customerId, string ic, string dic, bool expected)
        {
            // Registering for the locale before resolving decides which identifiers count as a
            // test company. The 777777 rows differ only in locale and give opposite answers.
            TestCompanyProviderInitialization.RegisterTypesToDependencyInjectionContainer(locale);
            var provider = AlredorDependencyContainerProvider.Container.Resolve<ITestCompaniesProvider>();

            Assert.Equal(expected, provider.IsTestCompany(new TestCompany { PhCustomerId = customerId, IC = ic, DIC = dic }));
            // A null company is never a test company, in any locale.
            Assert.False(provider.IsTestCompany(null));
        }

        [Fact]
        public void ContainerResolvesSingletonsBeforeTypes()
        {
            var container = new SimpleDependencyContainer();
            var single = new TestCompany();

            // Assert.Throws needs exactly System.Exception, so resolving an unregistered interface
            // must fail with that type and not a subclass.
            Assert.Throws<Exception>(() => container.Resolve<ICompanyIdentity>());
            container.RegisterType<ICompanyIdentity, TestCompany>();
            // After RegisterType, each Resolve builds a new TestCompany.
            Assert.NotSame(container.Resolve<ICompanyIdentity>(), container.Resolve<ICompanyIdentity>());
            // A singleton registered later wins over the type registered before it.
            container.RegisterSingleton<ICompanyIdentity>(single);
            Assert.Same(single, container.Resolve<ICompanyIdentity>());
        }
    }
}
