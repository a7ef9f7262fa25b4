/*
 * Shared base for address book screens that list business partners in a grid grouped by the first
 * letter of their normalized name. It adds a toggleable search filter, a create command guarded by
 * read-only rights and a record-count limit, and navigation to the detail page, while subclasses
 * decide what a click on a row does. The commands share IsBusy from the base grid view model
 * through ObservesProperty, so none can start while another is running. After returning from the
 * detail page, OnNavigatedTo either reloads the whole list or inserts the single new partner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ralsaLio.Models;
using ralsaLio.Models.GridRowGroups;
using ralsaLio.Models.Helpers;
using ralsaLio.Models.QueryParams;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Services.RecordCountService;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using Velsara.Common.Extensions;
using Xamarin.Forms;
using ralsaLio.Exceptions;
using ralsaLio.Api.Services;

namespace ralsaLio.ViewModels
{
    public abstract class AddressBookBaseViewModel
        : GridPageViewModelBase<BusinessPartnerSimple, BusinessPartnerService, QueryParamsBase, BusinessPartnerGridRowGroup>
        , IViewModelWithNavigationService
    {
        public INavigationService NavigationService { get; }

        private bool isSearchFilterVisible;
        public bool IsSearchFilterVisible
        {
            get { return isSearchFilterVisible; }
            set
            {
                if (isSearchFilterVisible != value)
                {
                    isSearchFilterVisible = value;
                    this.RaisePropertyChanged("IsSearchFilterVisible");
                }
            }
        }

        public override string NoRecordsText => Strings.NoAvailableBusinessPartners;

        /// <summary>
        /// Always grouped, so GetGroupTitle and GetGroupedCollection below are used to build the
        /// sections.
        /// </summary>
        public override bool IsGrouped => true;

        protected AddressBookBaseViewModel(INavigationService navigationService)
            : base()
        {
            this.NavigationService = navigationService;
        }

        
        private DelegateCommand<BusinessPartnerSimple> businessPartnerClickCommand;
        public DelegateCommand<BusinessPartnerSimple> BusinessPartnerClickCommand =>
            this.businessPartnerClickCommand ?? (this.businessPartnerClickCommand = new DelegateCommand<BusinessPartnerSimple>(ExecuteBusinessPartnerClickCommand, CanExecuteBusinessPartnerClickCommand)
                .ObservesProperty(() => IsBusy));
        /// <summary>
        /// Left to subclasses so each address book screen can choose what happens when a row is
        /// tapped.
        /// </summary>
        protected abstract void ExecuteBusinessPartnerClickCommand(BusinessPartnerSimple businessPartnerSimple);

        bool CanExecuteBusinessPartnerClickCommand(BusinessPartnerSimple businessPartnerSimple)
        {
            return !this.IsBusy;
        }

        
        DelegateCommand filterBusinessPartnersCommand;
        
        public DelegateCommand FilterBusinessPartnersCommand =>
            this.filterBusinessPartnersCommand ??
            (this.filterBusinessPartnersCommand = new DelegateCommand(this.ExecuteFilterBusinessPartners, this.CanExecuteFilterBusinessPartners)
                .ObservesProperty(() => IsBusy));
        
        /// <summary>
        /// Busy is held for the whole filter application so other commands stay disabled until the
        /// grid is updated.
        /// </summary>
        async void ExecuteFilterBusinessPartners()
        {
            this.IsBusy = true;
            try
            {
                await this.ApplyFilterItemsAsync();
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        public bool CanExecuteFilterBusinessPartners()
        {
            return !this.IsBusy;
        }

        
        private DelegateCommand showFilterBusinessPartners;
        public DelegateCommand ShowFilterBusinessPartners =>
            this.showFilterBusinessPartners ?? (this.showFilterBusinessPartners = new DelegateCommand(this.ExecuteShowFilterBusinessPartners, this.CanExecuteShowFilterBusinessPartners)
                .ObservesProperty(() => IsBusy));
        
        /// <summary>
        /// Toggles the filter; hiding it also clears SearchFilter and reloads, so the list is not
        /// left filtered by text the user can no longer see.
        /// </summary>
        void ExecuteShowFilterBusinessPartners()
        {
            this.IsBusy = true;
            try
            {
                this.IsSearchFilterVisible = !this.IsSearchFilterVisible;
                if (!this.IsSearchFilterVisible)
                {
                    this.SearchFilter = string.Empty;
                    this.ReloadItems();
                }
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        public bool CanExecuteShowFilterBusinessPartners()
        {
            return !this.IsBusy;
        }

        
        private DelegateCommand createNewBusinessPartnerCommand;
        
        public DelegateCommand CreateNewBusinessPartnerCommand =>
            this.createNewBusinessPartnerCommand ?? (this.createNewBusinessPartnerCommand = new DelegateCommand(ExecuteCreateNewBusinessPartnerCommand, CanExecuteCreateNewBusinessPartnerCommand)
                .ObservesProperty(() => IsBusy));
        
        /// <summary>
        /// Read-only users get a warning and stop here, before any record-count check is made.
        /// </summary>
        protected async void ExecuteCreateNewBusinessPartnerCommand()
        {
            if (ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, Strings.InsufficientRightsForCreateNewRecord, Strings.Ok);
                return;
            }

            IAgendaRecordCountService<Models.BusinessPartner> recordCountService = ContainerProvider.Resolve<IAgendaRecordCountService<Models.BusinessPartner>>();

            bool canCreateBusinessPartner = true;

            // The limit check runs inside the service's record-count processing scope; an exceeded
            // limit is turned into a false flag instead of propagating.
            await recordCountService.ExecuteWithRecordCountProcessingEnabled(() =>
            {
                try
                {
                    recordCountService.ThrowExceptionIfRecordCountLimitExceeded();
                }
                catch (AgendaRecordCountLimitExceededException)
                {
                    canCreateBusinessPartner = false;
                }

                return Task.CompletedTask;
            });

            if (!canCreateBusinessPartner)
            {
                return;
            }

            // Passing null opens the detail page without parameters, which is how a new partner is
            // created.
            this.ShowBusinessPartnerDetail(null);
        }
        
        public bool CanExecuteCreateNewBusinessPartnerCommand()
        {
            return !this.IsBusy;
        }
        
        /// <summary>
        /// Only an existing partner passes its Id under the "AddressBookParameterName" key; for
        /// null no parameters are sent.
        /// </summary>
        protected async void ShowBusinessPartnerDetail(BusinessPartnerSimple businessPartner)
        {
            this.IsBusy = true;
            try
            {
                NavigationParameters navigationParameters = null;
                if (businessPartner != null)
                {
                    navigationParameters = new NavigationParameters
                    {
                        { "AddressBookParameterName", businessPartner.Id }
                    };
                }

                await this.NavigationService.NavigateToAsync(nameof(Views.AddressBookDetailPage), navigationParameters);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        protected override IOrderedEnumerable<BusinessPartnerSimple> SortItems(IEnumerable<BusinessPartnerSimple> items)
        {
            // Sorting uses the normalized company or person name, which is also the value the
            // groups are based on.
            return items.OrderBy(x => x.CompanyNameOrNameNormalized);
        }

        protected override BusinessPartnerGridRowGroup GetGroupedCollection(IGrouping<string, BusinessPartnerSimple> grouping)
        {
            return new BusinessPartnerGridRowGroup(grouping.Key, grouping);
        }

        protected override bool CompareExistingEntitiesInGroup(BusinessPartnerSimple entity, BusinessPartnerSimple existingEntity)
        {
            // True when the existing entity sorts before the new one, compared culture-aware and
            // ignoring case; for example existing "alfa" and new "Beta" give a negative result and
            // so true.
            return string.Compare(existingEntity.CompanyNameOrNameNormalized, entity.CompanyNameOrNameNormalized, StringComparison.CurrentCultureIgnoreCase) < 0;
        }
        protected override string GetGroupTitle(BusinessPartnerSimple entity)
        {
            // The group key is the lowercase first character, e.g. "Beta" goes under "b"; empty or
            // whitespace names all fall into one group with an empty title.
            return !entity.CompanyNameOrNameNormalized.IsNullOrWhiteSpace()
                ? entity.CompanyNameOrNameNormalized.Substring(0, 1).ToLower()
                : string.Empty;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // A refresh request takes precedence: when both keys are present, only the full reload
            // happens.
            if (parameters.ContainsKey("RefreshBusinessPartnerList"))
            {
                this.ReloadItems();
            }
            else if (parameters.ContainsKey("NewBusinessPartner"))
            {
                // A value that is not a BusinessPartner is ignored; a valid one is converted to
                // the simple model and inserted into the existing groups without reloading.
                Models.BusinessPartner newBusinessPartner = parameters["NewBusinessPartner"] as Models.BusinessPartner;
                if (newBusinessPartner != null)
                {
                    await this.AddNewEntity(newBusinessPartner.ToBusinessPartnerSimple());
                }
            }
        }
    }
}
