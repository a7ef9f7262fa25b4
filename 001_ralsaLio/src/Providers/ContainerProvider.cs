/*
 * Gives central access to Unity containers for dependency injection. Container returns the custom
 * instance set by UseCustomContainerInstance, otherwise the container behind the current
 * PrismApplication, or null when neither exists. Four child containers, one per sync type plus one
 * for no sync type, are created from Container on first use and then cached. Registrations added
 * to a child therefore stay in that child, while the parent's registrations remain resolvable
 * through it. Resolve<T>() uses Container directly, and Resolve<T>(syncType) routes to the
 * matching child.
 */
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using Prism.Unity;
using Unity;
using Unity.Lifetime;
using Xamarin.Forms;

namespace ralsaLio.Providers
{
    /// <summary>
    /// Infrastructure for containers dependency injection.
    /// </summary>
    public static class ContainerProvider
    {
        /// <summary>
        /// When this is not null it takes precedence over the Prism application container. Setting
        /// it back to null falls back to Prism.
        /// </summary>
        private static IUnityContainer customContainerInstance;
        private static IUnityContainer nullSyncTypeContainer;
        private static IUnityContainer packageContainer;
        private static IUnityContainer mServerContainer;
        private static IUnityContainer mPhContainer;

        /// <summary>
        /// Container independent to SyncType, can be null.
        /// </summary>
        public static IUnityContainer NullSyncTypeContainer => nullSyncTypeContainer ?? (nullSyncTypeContainer = Container.CreateChildContainer());
        
        /// <summary>
        /// PACKAGE container.
        /// </summary>
        public static IUnityContainer PackageContainer => packageContainer ?? (packageContainer = Container.CreateChildContainer());

        /// <summary>
        /// MSERVER container.
        /// </summary>
        public static IUnityContainer MserverContainer => mServerContainer ?? (mServerContainer = Container.CreateChildContainer());

        /// <summary>
        /// MPOHODA container.
        /// </summary>
        public static IUnityContainer MphContainer => mPhContainer ?? (mPhContainer = Container.CreateChildContainer());

        /// <summary>
        /// Current container instance.
        /// </summary>
        public static IUnityContainer Container
        {
            get
            {
                IUnityContainer result = customContainerInstance;

                if (result is null)
                {
                    PrismApplication app = Application.Current as PrismApplication;

                    if (app is null)
                    {
                        result = null;
                    }
                    else
                    {
                        // GetContainer unwraps Prism's container abstraction to the underlying
                        // Unity container.
                        result = app.Container.GetContainer();
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Resolves type/service.
        /// </summary>
        /// <typeparam name="T">Specific type/service.</typeparam>
        /// <returns>Instance.</returns>
        public static T Resolve<T>()
        {
            return Container.Resolve<T>();
        }

        /// <summary>
        /// Resolves type/service with SyncType.
        /// </summary>
        /// <typeparam name="T">Specific type/service.</typeparam>
        /// <returns>Instance.</returns>
        public static T Resolve<T>(SyncTypeEnum? syncType)
        {
            // A null sync type goes to its own child container rather than to Container itself.
            if (syncType is null)
            {
                return NullSyncTypeContainer.Resolve<T>();
            }

            switch (syncType.Value)
            {
                case SyncTypeEnum.Package:
                    return PackageContainer.Resolve<T>();
                case SyncTypeEnum.MServer:
                    return MserverContainer.Resolve<T>();
                case SyncTypeEnum.MPohoda:
                    return MphContainer.Resolve<T>();
                default:
                    // Any SyncTypeEnum value not handled above throws instead of falling back to
                    // some container.
                    throw new EnumValueNotImplementedException<SyncTypeEnum>(syncType.Value);
            }
        }

        /// <summary>
        /// Sets custom container instance.
        /// </summary>
        /// <param name="unityContainer">Unity container.</param>
        public static void UseCustomContainerInstance(IUnityContainer unityContainer)
        {
            // Call this before any child container property is first read. Each child is built
            // once from whichever Container is current at that moment, and it is not rebuilt when
            // this value changes later.
            customContainerInstance = unityContainer;
        }
    }
}
