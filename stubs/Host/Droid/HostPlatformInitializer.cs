// Stands in for 002's AndroidPlatformInitializer: the platform's account store, database folder
// and installation id letter, registered on the app's Unity container.
using Prism;
using Prism.Ioc;
using ralsaLio.Database.Providers;
using ralsaLio.Providers;
using ralsaLio.SecureStorage;
using ralsaLio.Services.InstallationId;
using Unity;
using Unity.Lifetime;

namespace Host.Droid
{
    public class HostPlatformInitializer : IPlatformInitializer
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The account store stand-in keeps its file in the app's private storage, the data folder.
            ContainerProvider.Container.RegisterType<IAccountStoreService, AccountStoreService>(new SingletonLifetimeManager());
            ContainerProvider.Container.RegisterType<IDatabaseDirectoryProvider, HostDatabaseDirectoryProvider>();
            ContainerProvider.Container.RegisterType<IPlatformInstallationIdentificator, HostPlatformInstallationIdentificator>();
        }
    }
}
