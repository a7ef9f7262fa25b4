/*
 * Hosts the documents screen with two tabs, sale vouchers first and issue slips second, and
 * exposes the toolbar of whichever tab is current. Setting CurrentPage takes the page's binding
 * context as CurrentViewModel, which raises a change for the toolbar-capable cast, and
 * OnPropertyChanged turns that into a ToolbarItems change. A ToolbarChangedEvent also raises
 * ToolbarItems. Initialization subscribes to that event and, when the company settings lack
 * AgendaHistorySecured, warns the user and navigates to the cash box page.
 */
using ralsaLio.Events;
using ralsaLio.Models.Interfaces;
using ralsaLio.Navigation;
using ralsaLio.Services;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Documents.TabPages;
using Xamarin.Forms;
using ralsaLio.Resources;
using ralsaLio.Utils;
using Prism.Events;
using Prism.Navigation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ralsaLio.ViewModels.Documents
{
    public class DocumentsPageViewModel : ReadOnlyPageWithTabsViewModelBase<ViewModelWithBusyFlagSupportBase>, ICurrentPageSupportViewModel
    {
        private SaleVoucherListTabViewModel saleVoucherListTabViewModel;
        private IssueSlipListTabViewModel issueSlipListPageViewModel;
        private Page currentPage;
        private ViewModelBase currentViewModel;
        private SubscriptionToken toolbarChangedSubscriptionToken;

        /// <summary>
        /// Created on first read, so the tab gets this page's navigation service and the same
        /// instance is both added to the tab collection and bound.
        /// </summary>
        public SaleVoucherListTabViewModel SaleVoucherListTabViewModel => saleVoucherListTabViewModel ??
                                                                          (saleVoucherListTabViewModel =
                                                                              new SaleVoucherListTabViewModel(
                                                                                  NavigationService));

        public IssueSlipListTabViewModel IssueSlipListPageViewModel => issueSlipListPageViewModel ??
                                                                       (issueSlipListPageViewModel =
                                                                           new IssueSlipListTabViewModel(
                                                                               NavigationService));

        public Page CurrentPage
        {
            get => currentPage;
            set
            {
                if (currentPage == value) return;
                currentPage = value;
                // A null page, or a page whose binding context is not a ViewModelBase, leaves
                // CurrentViewModel null, so ToolbarItems becomes null.
                CurrentViewModel = currentPage?.BindingContext as ViewModelBase;
                RaisePropertyChanged();
            }
        }

        public ViewModelBase CurrentViewModel
        {
            get => currentViewModel;
            set
            {
                if (currentViewModel == value) return;
                currentViewModel = value;
                RaisePropertyChanged();
                // ToolbarSupportCurrentViewModel has no setter, so this explicit notification is
                // what lets OnPropertyChanged refresh ToolbarItems.
                RaisePropertyChanged(nameof(ToolbarSupportCurrentViewModel));
            }
        }

        private IToolbarSupportedViewModel ToolbarSupportCurrentViewModel => CurrentViewModel as IToolbarSupportedViewModel;

        public IList<ToolbarItem> ToolbarItems => ToolbarSupportCurrentViewModel?.ToolbarItems;

        public DocumentsPageViewModel(INavigationService navigationService) : base(navigationService) {}

        public override void InitializeTabPageCollection()
        {
            TabPageCollection.Add(SaleVoucherListTabViewModel);
            TabPageCollection.Add(IssueSlipListPageViewModel);
        }

        protected override async Task ExecuteInitializeViewModel()
        {
            await base.ExecuteInitializeViewModel();

            // The check keeps repeated initialization from adding a second handler for the same
            // event.
            if (!EventSystem.IsSubscribed<ToolbarChangedEvent>(OnToolbarChanged))
                toolbarChangedSubscriptionToken = EventSystem.Subscribe<ToolbarChangedEvent>(OnToolbarChanged);

            // When history access is secured, initialization ends here; otherwise the warning
            // dialog is awaited before the page leaves for the cash box page.
            if (CompanyCacheProvider.Settings.AgendaHistorySecured) return;
            await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, 
                Strings.InsufficientRightsAgendaDocuments, Strings.Ok );
            await NavigationService.NavigateToAsync("../CashBoxPage");
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            switch (args.PropertyName)
            {
                case nameof(ToolbarSupportCurrentViewModel):
                    RaisePropertyChanged(nameof(ToolbarItems));
                    break;
            }
        }

        /// <summary>
        /// Tabs publish this event after their filter changes, so the bound toolbar picks up the
        /// current tab's items again.
        /// </summary>
        private void OnToolbarChanged()
        {
            RaisePropertyChanged(nameof(ToolbarItems));
        }
    }
}
