// Stand-in for Prism.Unity.Forms' PrismApplication: builds the container, runs the app's and the
// platform's registrations and then hands over to OnInitialized.
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Forms;

namespace Prism.Unity
{
    public abstract class PrismApplication : Application
    {
        /// <summary>
        /// The name under which the app registers the navigation service given to each page.
        /// </summary>
        internal const string NavigationServiceName = "PageNavigationService";

        private readonly IPlatformInitializer platformInitializer;

        public IContainerProvider Container { get; private set; }

        /// <summary>
        /// Not tied to any page: relative navigation starts from the page shown on top.
        /// </summary>
        protected INavigationService NavigationService { get; set; }

        /// <summary>
        /// Order: the container, the app's required types, the platform's types, the app's
        /// types, then OnInitialized. All of it runs inside this constructor.
        /// </summary>
        protected PrismApplication(IPlatformInitializer platformInitializer)
        {
            this.platformInitializer = platformInitializer;

            IContainerExtension containerExtension = CreateContainerExtension();
            Container = containerExtension;

            RegisterRequiredTypes(containerExtension);
            this.platformInitializer?.RegisterTypes(containerExtension);
            RegisterTypes(containerExtension);

            NavigationService = (INavigationService)Container.Resolve(typeof(INavigationService), NavigationServiceName);

            OnInitialized();
        }

        protected abstract IContainerExtension CreateContainerExtension();

        /// <summary>
        /// Registers the services the stand-in itself resolves: IApplicationProvider,
        /// IPageBehaviorFactory, and INavigationService under the name "PageNavigationService".
        /// </summary>
        protected abstract void RegisterRequiredTypes(IContainerRegistry containerRegistry);

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();
    }
}
