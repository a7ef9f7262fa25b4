/*
 * Hosts a set of tab view models under one page. It builds the tab list once, on first
 * initialization, then runs the base subscription. It forwards every busy-state change and every
 * property change of the parent to each tab. Tabs see the parent's changes only through
 * OnParentPropertyChanged and OnViewModelBusyStateChanged.
 */
using Prism.Navigation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using ralsaLio.Events.Payloads;
using ralsaLio.ViewModels.Interfaces;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public abstract class ReadOnlyPageWithTabsViewModelBase<TTabViewModel> : ViewModelWithBusyFlagSupportBase, IParentViewModel<TTabViewModel>, IViewModelWithNavigationService
        where TTabViewModel : ViewModelWithBusyFlagSupportBase
    {
        public INavigationService NavigationService { get; }

        private List<TTabViewModel> tabPageCollection;
        /// <summary>
        /// Created empty on first access; InitializeTabPageCollection is expected to fill it.
        /// </summary>
        public List<TTabViewModel> TabPageCollection => tabPageCollection ?? (tabPageCollection = new List<TTabViewModel>());

        private bool isTabPageCollectionInitialized;
        public bool IsTabPageCollectionInitialized
        {
            get => isTabPageCollectionInitialized;

            set
            {
                if (isTabPageCollectionInitialized == value)
                {
                    return;
                }

                isTabPageCollectionInitialized = value;
                RaisePropertyChanged(nameof(IsTabPageCollectionInitialized));
            }
        }

        protected ReadOnlyPageWithTabsViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public override void OnViewModelBusyStateChanged(ViewModelBusyState viewModelBusyState)
        {
            base.OnViewModelBusyStateChanged(viewModelBusyState);

            // Each tab takes on the same IsBusy and BusyMessage as the parent.
            TabPageCollection.ForEach(tabPageViewModel => tabPageViewModel.OnViewModelBusyStateChanged(viewModelBusyState));
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // Runs for every property raised on the parent, including IsBusy and BusyMessage.
            foreach (var tabPageViewModel in TabPageCollection)
            {
                tabPageViewModel.OnParentPropertyChanged(args.PropertyName);
            }
        }

        /// <summary>
        /// Exposes the same list to IParentViewModel as a read-only sequence.
        /// </summary>
        IEnumerable<TTabViewModel> IParentViewModel<TTabViewModel>.TabPageCollection => TabPageCollection;

        public abstract void InitializeTabPageCollection();
        protected override Task ExecuteInitializeViewModel()
        {
            // The flag keeps repeated initialization from adding the tabs a second time.
            if (!IsTabPageCollectionInitialized)
            {
                InitializeTabPageCollection();
                IsTabPageCollectionInitialized = true;
            }

            return base.ExecuteInitializeViewModel();
        }
    }
}
