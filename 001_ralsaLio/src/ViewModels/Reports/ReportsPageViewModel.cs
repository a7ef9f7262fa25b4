/*
 * Hosts the four report tabs and holds the state they share: the period type, the document order
 * type and the current ReportsFilter. Tabs are created lazily with this view model as their parent
 * and read these values from it. A filter change goes to the toolbar provider and an order type
 * change to the reports toolbar. A period type change is first saved to the application
 * properties, then sent to the toolbar. Once initialized, the page listens for document deletions,
 * which it forwards to each report tab, and for toolbar changes, which refresh ToolbarItems.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using ralsaLio.AppProperties;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Models;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.Interfaces;
using ralsaLio.Providers;
using ralsaLio.Services.ActionToolbars;
using ralsaLio.Services.DocumentFilters;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Reports.Tabs;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.Reports
{
    public class ReportsPageViewModel : ReadOnlyPageWithTabsViewModelBase<ViewModelWithBusyFlagSupportBase>,
        IToolbarSupportedViewModel
    {
        #region TabViewModels

        private DocumentItemsReportTabPageViewModel documentItemsReportTabPageViewModel;

        /// <summary>
        /// Each tab is built on first read and receives this instance as its parent.
        /// </summary>
        public DocumentItemsReportTabPageViewModel DocumentItemsReportTabPageViewModel
            => documentItemsReportTabPageViewModel ??= new DocumentItemsReportTabPageViewModel(this);

        private DocumentsReportTabPageViewModel documentsReportTabPageViewModel;

        public DocumentsReportTabPageViewModel DocumentsReportTabPageViewModel
            => documentsReportTabPageViewModel ??= new DocumentsReportTabPageViewModel(this);

        private PaymentMethodsReportTabPageViewModel paymentMethodsReportTabPageViewModel;

        public PaymentMethodsReportTabPageViewModel PaymentMethodsReportTabPageViewModel
            => paymentMethodsReportTabPageViewModel ??= new PaymentMethodsReportTabPageViewModel(this);

        private VatsReportTabPageViewModel vatsReportTabPageViewModel;

        public VatsReportTabPageViewModel VatsReportTabPageViewModel
            => vatsReportTabPageViewModel ??= new VatsReportTabPageViewModel(this);

        #endregion

        #region Properties

        private PeriodType selectedPeriodType;

        /// <summary>
        /// A new list is built from Lists on every read.
        /// </summary>
        public IEnumerable<ComboListItem> PeriodTypes => Lists.PeriodTypes();

        public PeriodType SelectedPeriodType
        {
            get => selectedPeriodType;
            set
            {
                if (selectedPeriodType == value)
                    return;

                selectedPeriodType = value;
                RaisePropertyChanged();
            }
        }

        private DocumentOrderType selectedOrderType;

        public IEnumerable<ComboListItem> OrderTypes => Lists.DocumentOrderTypes();

        public DocumentOrderType SelectedOrderType
        {
            get => selectedOrderType;
            set
            {
                if (selectedOrderType == value)
                    return;

                selectedOrderType = value;
                RaisePropertyChanged();
            }
        }

        private ReportsFilter currentFilter;

        public ReportsFilter CurrentFilter
        {
            get => currentFilter;
            set
            {
                // DocumentFilterHelper.ExitSetter decides whether the new value is skipped; when
                // it returns true, the field, the notification and the toolbar all stay as they
                // are.
                if (DocumentFilterHelper.ExitSetter(currentFilter, value))
                    return;

                currentFilter = value;
                RaisePropertyChanged();
                // Reading ToolbarProvider here resolves it on first use, so the assignment in the
                // constructor already creates and initializes the provider.
                ToolbarProvider.SetCurrentFilter(currentFilter);
            }
        }

        #endregion

        #region Feieds

        private IActionToolbarWithFilterProvider<ReportsFilter> toolbarProvider;

        public IList<ToolbarItem> ToolbarItems => ToolbarProvider.GetSupportedToolbarItems();

        private IActionToolbarWithFilterProvider<ReportsFilter>
            ToolbarProvider
        {
            get {
                if (toolbarProvider != null)
                    return toolbarProvider;

                // Resolved only once; Initialize gets the navigation service before
                // SetCurrentFilter hands over the filter held at that moment.
                toolbarProvider = ContainerProvider.Resolve<IActionToolbarWithFilterProvider<ReportsFilter>>();
                toolbarProvider.Initialize(NavigationService);
                toolbarProvider.SetCurrentFilter(CurrentFilter);

                return toolbarProvider;
            }
        }

        /// <summary>
        /// A plain cast: it throws InvalidCastException if the resolved toolbar provider does not
        /// implement IReportsActionToolbarProvider.
        /// </summary>
        private IReportsActionToolbarProvider ReportsActionToolbarProvider
            => (IReportsActionToolbarProvider)ToolbarProvider;

        private SubscriptionToken documentDeletedSubscriptionToken;
        private SubscriptionToken toolbarChangedSubscriptionToken;

        #endregion

        public ReportsPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
            // The saved filter is read from the application properties; when none comes back, a
            // freshly initialized ReportsFilter is used instead.
            CurrentFilter = ContainerProvider.Resolve<IDocumentFilterProvider<ReportsFilter>>()
                                             .GetFilterFromAppProperty();

            if (CurrentFilter == null)
            {
                var filter = new ReportsFilter();
                filter.Initialize();
                CurrentFilter = filter;
            }
        }

        #region Methods overrides

        public override void InitializeTabPageCollection()
        {
            // TabPageCollection holds the tabs in this order: documents, document items, payment
            // methods, VAT.
            TabPageCollection.Add(DocumentsReportTabPageViewModel);
            TabPageCollection.Add(DocumentItemsReportTabPageViewModel);
            TabPageCollection.Add(PaymentMethodsReportTabPageViewModel);
            TabPageCollection.Add(VatsReportTabPageViewModel);
        }

        protected override Task ExecuteInitializeViewModel()
        {
            // The IsSubscribed checks keep a repeated initialization from registering the same
            // handler twice.
            if (!EventSystem.IsSubscribed<DocumentDeletedEvent, IEntity>(OnDocumentDeleted))
                documentDeletedSubscriptionToken = EventSystem.Subscribe<DocumentDeletedEvent, IEntity>(OnDocumentDeleted);

            if (!EventSystem.IsSubscribed<ToolbarChangedEvent>(OnToolbarChanged))
                toolbarChangedSubscriptionToken = EventSystem.Subscribe<ToolbarChangedEvent>(OnToolbarChanged);

            return base.ExecuteInitializeViewModel();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Restores the period type saved by OnPropertyChanged. The setter ignores an equal
            // value, so only a different stored value raises a change, which saves it again and
            // updates the toolbar.
            if (ApplicationProperty.GetPropertyValue<int>(
                    nameof(SelectedPeriodType)) is { } integerSelectedPeriodTypeValue)
                SelectedPeriodType = (PeriodType)integerSelectedPeriodTypeValue;
        }

        protected override async void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // Unlike the period type below, the order type is not persisted; it is only handed to
            // the toolbar provider.
            if (args.PropertyName == nameof(SelectedOrderType))
                ReportsActionToolbarProvider
                    .SelectedOrderType = SelectedOrderType;
            else if (args.PropertyName == nameof(SelectedPeriodType))
            {
                // Saved as its int value under the key OnNavigatedTo reads back, and awaited
                // before the toolbar provider gets the new period type.
                await ApplicationProperty.SavePropertyValueAsync(nameof(SelectedPeriodType),
                                                                 (int)SelectedPeriodType);
                ReportsActionToolbarProvider
                    .SelectedPeriodType = SelectedPeriodType;
            }
        }

        #endregion

        #region Private methods

        private async void OnDocumentDeleted(IEntity entity)
        {
            // Tabs are handled one after another. Each one implementing IReportTabPageViewModel
            // drops the rows whose DocumentId equals the deleted entity's Id, and regroups only if
            // something was removed.
            foreach (var tabPageViewModelBase in TabPageCollection)
            {
                if (tabPageViewModelBase is IReportTabPageViewModel tabPageViewModel)
                    await tabPageViewModel.RemoveEntitiesFromGridRowEntityCollection(entity.Id);
            }
        }

        /// <summary>
        /// Raising ToolbarItems makes bindings call GetSupportedToolbarItems again.
        /// </summary>
        private void OnToolbarChanged()
            => RaisePropertyChanged(nameof(ToolbarItems));

        #endregion
    }
}
