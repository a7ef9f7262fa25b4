/*
 * Sets up dependency injection for the app. Initialize first lets the concrete class install a
 * fresh UnityContainer and the DependencyContainer factory. It then registers the print,
 * calculation, EET and test-company services plus this assembly's types, and finally the
 * device-info provider. The order matters because RegisterXamarinEssentials writes into
 * ContainerProvider.Container, which is replaced during the setup step.
 */
using Velsara.Calculations;
using Velsara.Common.Constants.Enums;
using Velsara.Common.TestCompanies;
using Velsara.Common.Util;
using Velsara.Eet;
using Velsara.Print;
using ralsaLio.Providers;
using ralsaLio.Utils;
using Unity;

namespace ralsaLio
{
    public class MkCoreInitialization : MkCoreInitializationBase
    {
        protected override void SetupAlredorIocBeforeUsage()
        {
            ContainerProvider.UseCustomContainerInstance(new UnityContainer());
            AlredorDependencyContainerProvider.UseCustomImplementation(() => new DependencyContainer());
        }

        protected override void RegisterXamarinEssentials()
        {           
            ContainerProvider.Container.RegisterInstance(typeof(IEssentialsDeviceInfoProvider), new EssentialsDeviceInfoProvider());
        }
    }

    public abstract class MkCoreInitializationBase
    {
        protected abstract void SetupAlredorIocBeforeUsage();

        protected abstract void RegisterXamarinEssentials();       

        public void Initialize()
        {
            this.SetupAlredorIocBeforeUsage();
            this.RegisterTypes();
            this.RegisterXamarinEssentials();
        }

        protected virtual void RegisterTypes()
        {
            AlredorPrintInitialization.RegisterTypesToDependencyInjectionContainer();
            // The calculation and test-company registrations are both fixed to the Czech locale.
            AlredorCalculationInitialization.RegisterTypesToDependencyInjectionContainer(AlredorApplicationLocaleEnum.Czech);
            AlredorEetInitialization.RegisterTypesToDependencyInjectionContainer();
            TestCompanyProviderInitialization.RegisterTypesToDependencyInjectionContainer(AlredorApplicationLocaleEnum.Czech);
            // Passes the assembly that declares ContainerProvider, so this project's types are
            // registered after the library ones.
            typeof(ContainerProvider).Assembly.RegisterTypesToDependencyContainer();
        }
    }
}
