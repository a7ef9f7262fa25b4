/*
 * Maps three shared interfaces to their Android classes in the Unity container reached through
 * ContainerProvider, so shared code resolving those interfaces gets these implementations.
 */
using ralsaLio.Database.Providers;
using ralsaLio.Droid.Database.Providers;
using ralsaLio.Droid.SecureStorage;
using ralsaLio.Droid.Services.InstallationId;
using ralsaLio.Providers;
using ralsaLio.SecureStorage;
using ralsaLio.Services.InstallationId;
using Prism;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;

namespace ralsaLio.Droid
{
    internal class AndroidPlatformInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One shared account store instance for the whole app; the two registrations below get
            // a new object on each resolve.
            ContainerProvider.Container.RegisterType<IAccountStoreService, AndroidAccountStoreService>(new SingletonLifetimeManager());
            ContainerProvider.Container.RegisterType<IDatabaseDirectoryProvider, DatabaseDirectoryProvider>();
            ContainerProvider.Container.RegisterType<IPlatformInstallationIdentificator, PlatformInstallationIdentificator>();
        }
    }
}
