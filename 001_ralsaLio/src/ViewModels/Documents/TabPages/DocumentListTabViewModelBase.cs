/*
 * Shared grouped list of documents for one tab, with a filter, a toolbar and a per-row action
 * sheet. The current filter comes from the filter provider's saved value or a freshly initialized
 * default. It is handed to the toolbar provider and copied into every query's parameters, and
 * changing it publishes ToolbarChangedEvent and reloads the list once the first load has happened.
 * Rows are sorted newest first and grouped by calendar day. Event handlers remove a deleted
 * document, reload after filtered deletion and refresh toolbar commands when admin rights change.
 */
using ralsaLio.Events;
using ralsaLio.Models.Documents;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRowGroups;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.Interfaces;
using ralsaLio.Models.QueryParams;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Services.ActionSheets;
using ralsaLio.Services.ActionToolbars;
using ralsaLio.Services.DocumentFilters;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace ralsaLio.ViewModels.Documents.TabPages
{
    /// <summary>
    /// Page view model of saleVoucher and issueSlip list pages.
    /// </summary>
    public abstract class DocumentListTabViewModelBase<TDocumentGridRow, TEntityService, TQueryParams, TGridRowGroup, TFilter> 
        : GridPageViewModelBase<TDocumentGridRow, TEntityService, TQueryParams, TGridRowGroup>, IToolbarSupportedViewModel, ITabPageViewModel
        where TDocumentGridRow : DocumentGridRowBase
        where TEntityService : GridServiceBase<TDocumentGridRow, Database.ICompanyDatabase, TQueryParams>
        where TQueryParams : DocumentFilterQueryParams, new()
        where TGridRowGroup : GridRowGroupBase<TDocumentGridRow>, new()
        where TFilter : DocumentFilterBase, new() 
    {
        private IDocumentListActionToolbarProvider<TFilter> toolbarProvider;
        private TFilter currentFilter;
        private IDocumentActionSheetProvider<TDocumentGridRow> actionSheetProvider;
        private DelegateCommand<TDocumentGridRow> showActionSheetCommand;

        private SubscriptionToken documentDeletedSubscriptionToken;
        private SubscriptionToken filteredDocumentsDeletedSubscriptionToken;
        private SubscriptionToken userIsAdminChangedSubscriptionToken;

        /// <summary>
        /// Set first in the constructor, because the CurrentFilter setter there already builds the
        /// toolbar provider, which is initialized with this service.
        /// </summary>
        private INavigationService NavigationService { get; }

        public IDocumentListActionToolbarProvider<TFilter> ToolbarProvider
        {
            get
            {
                // Resolved and initialized on first use, so every later read returns the same
                // provider.
                if (toolbarProvider == null)
                {
                    toolbarProvider = ContainerProvider.Resolve<IDocumentListActionToolbarProvider<TFilter>>();
                    toolbarProvider.Initialize(NavigationService);
                }
                return toolbarProvider;
            }
        }

        public IList<ToolbarItem> ToolbarItems => ToolbarProvider.GetSupportedToolbarItems();

        protected TFilter CurrentFilter
        {
            get => currentFilter;
            set
            {
                // When the helper reports that the new filter needs no update, the toolbar update,
                // the event and the reload are all skipped.
                if (DocumentFilterHelper.ExitSetter(currentFilter, value))
                    return;

                currentFilter = value;
                ToolbarProvider.SetCurrentFilter(currentFilter);
                EventSystem.Publish<ToolbarChangedEvent>();
                // While IsAfterFirstLoad is false, the new filter is only picked up by
                // SetupQueryParams for the coming load, so setting it in the constructor starts no
                // reload.
                if (IsAfterFirstLoad)
                    ReloadItems();
            }
        }

        public IDocumentActionSheetProvider<TDocumentGridRow> ActionSheetProvider
        {
            get
            {
                if (actionSheetProvider == null)
                {
                    actionSheetProvider = ContainerProvider.Resolve<IDocumentActionSheetProvider<TDocumentGridRow>>();
                    actionSheetProvider.Initialize(NavigationService);
                }
                return actionSheetProvider;
            }
        }

        /// <summary>
        /// Built once. CanExecute is false while IsBusy, and ObservesProperty re-evaluates it
        /// whenever IsBusy changes, so the sheet cannot open during loading.
        /// </summary>
        public DelegateCommand<TDocumentGridRow> ShowActionSheetCommand =>
            showActionSheetCommand ?? (showActionSheetCommand = new DelegateCommand<TDocumentGridRow>(document =>
            {
                ActionSheetProvider.ShowActionSheet(document);
            }, _ => !IsBusy).ObservesProperty(() => IsBusy));

        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                // While the parent view model is busy, attempts to clear the flag are dropped. For
                // example, with the parent busy and value false, the tab stays busy; setting true
                // always passes.
                if ((ParentViewModel?.IsBusy ?? false) && !value)
                    return;
                
                base.IsBusy = value;
            }
        }

        public override bool IsGrouped => true;

        protected DocumentListTabViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;

            // A null result means there is no saved filter, so a new filter initialized to its
            // defaults is used instead; both assignments go through the setter.
            CurrentFilter = ContainerProvider.Resolve<IDocumentFilterProvider<TFilter>>().GetFilterFromAppProperty();
            if (CurrentFilter == null)
            { 
                // Default filter.
                var defaultFilter = new TFilter();
                defaultFilter.Initialize();
                CurrentFilter = defaultFilter;
            }
        }

        protected override Task ExecuteInitializeViewModel()
        {
            // Guarded subscriptions are added once, even if initialization runs again.
            if (!EventSystem.IsSubscribed<DocumentDeletedEvent, IEntity>(OnDocumentDeleted))
                documentDeletedSubscriptionToken =
                    EventSystem.Subscribe<DocumentDeletedEvent, IEntity>(OnDocumentDeleted);

            if (!EventSystem.IsSubscribed<UserIsAdminChangedEvent>(OnUserIsAdminChanged))
                userIsAdminChangedSubscriptionToken =
                    EventSystem.Subscribe<UserIsAdminChangedEvent>(OnUserIsAdminChanged);
            
            // This subscription is removed again in ExecuteFinalizeViewModel through its token.
            filteredDocumentsDeletedSubscriptionToken = EventSystem.Subscribe<FilteredDocumentsDeletedEvent>(OnFilteredDocumentsChanged);

            return base.ExecuteInitializeViewModel();
        }

        protected override Task ExecuteFinalizeViewModel()
        {
            EventSystem.Unsubscribe<FilteredDocumentsDeletedEvent>(filteredDocumentsDeletedSubscriptionToken);

            return base.ExecuteFinalizeViewModel();
        }

        private async void OnDocumentDeleted(IEntity entity)
        {
            // Only the row with the deleted entity's Id is taken out of the groups; the rest of
            // the list is not reloaded.
            await RemoveFromGroupedCollection(entity.Id);
        }

        private void OnUserIsAdminChanged()
        {
            ToolbarProvider.RaiseCommandsCanExecuteChanged();
        }

        private void OnFilteredDocumentsChanged()
        {
            ReloadItems();
        }

        protected override IOrderedEnumerable<TDocumentGridRow> SortItems(IEnumerable<TDocumentGridRow> items)
        {
            // Example: two rows with equal Date and numbers 5 and 7 list 7 first, and a row with a
            // later Date precedes both.
            var sortedItems = items.OrderByDescending(x => x.Date)
                .ThenByDescending(x => x.DocumentNumber);

            return sortedItems;
        }

        protected override TGridRowGroup GetGroupedCollection(IGrouping<string, TDocumentGridRow> grouping)
        {
            var group = new TGridRowGroup
            {
                Title = grouping.Key
            };
            group.AddRange(grouping);
            return group;
        }

        protected override string GetGroupTitle(TDocumentGridRow entity)
        {
            // Time of day is dropped, so all rows of one calendar day share a title, formatted by
            // the current culture's short date pattern.
            return entity.Date.Date.ToShortDateString();
        }

        protected override TQueryParams SetupQueryParams(int skip, int take)
        {
            var queryParams = base.SetupQueryParams(skip, take);
            // The filter is attached to every page of results, so paging with skip and take stays
            // within the filtered set.
            queryParams.DocumentFilter = CurrentFilter;
            return queryParams;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            if (parameters.ContainsKey("UserFilter"))
            {
                // A filter passed under this key replaces the current one through the setter,
                // which updates the toolbar and reloads the list.
                CurrentFilter = parameters.GetValue<TFilter>("UserFilter");
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            switch (args.PropertyName)
            {
                case nameof(IsBusy):
                    // The toolbar provider keeps its own copy of the busy state, so its commands
                    // are re-queried after every change.
                    ToolbarProvider.IsViewModelBusy = IsBusy;
                    ToolbarProvider.RaiseCommandsCanExecuteChanged();
                    break;
            }
        }

        #region Tab ViewModel

        /// <summary>
        /// Set by the hosting tabbed view model; here it is read only by the IsBusy setter.
        /// </summary>
        public ViewModelWithBusyFlagSupportBase ParentViewModel { get; set; }

        #endregion
    }
}
