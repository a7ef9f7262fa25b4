/*
 * Drives the stock items grid by giving the base grid its query parameters, sorting and grouping,
 * all taken from the selected order and selling price. Changing SelectedOrder or
 * SelectedSellingPriceId to a new non-null value stores it, reloads the items and raises change
 * notifications, so both values feed later queries built by SetupQueryParams. The selling price
 * defaults to the one SellingPriceService reports as selected. The list of selling prices is read
 * once from the repository and cached. Tapping an item navigates to the detail page with the item
 * Id and the current selling price id.
 */
using ralsaLio.Models;
using ralsaLio.Models.GridRowGroups;
using ralsaLio.Models.Orders;
using ralsaLio.Models.QueryParams;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.Stocks.Tabs;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using IViewModelWithNavigationService = ralsaLio.ViewModels.Interfaces.IViewModelWithNavigationService;
namespace ralsaLio.ViewModels.Stocks.Tabs
{
    [BindViewModelToView( typeof( StockItemsPage ) )]
    public class StockItemsPageViewModel : ralsaLio.ViewModels.BaseViewModels.GridPageViewModelBase<StockItemSimple, StockItemService, StockItemSimpleLoadQueryParams, StockItemGridRowGroup>
    {
        #region COMMANDS

        /// <summary>
        /// Přejde na detail karty
        /// </summary>

        private DelegateCommand<StockItemSimple> showStockItemDetailCommand;

        /// <summary>
        /// Přejde na detail karty
        /// </summary>
        public DelegateCommand<StockItemSimple> ShowStockItemDetailCommand
        {
            get { return showStockItemDetailCommand ?? ( showStockItemDetailCommand = new DelegateCommand<StockItemSimple>( ShowStockItemDetail ) ); }
        }

        #endregion COMMANDS

        #region PROPERTIES

        public override string NoRecordsText
        {
            get { return Strings.NoAvailableStockItems; }
        }

        public override bool IsGrouped
        {
            // Follows the selected order, so it can change whenever SelectedOrder does; that is
            // why the setter also raises IsGrouped.
            get { return this.SelectedOrder.IsGrouped; }
        }

        /// <summary>
        /// Typy takání
        /// </summary>
        public IEnumerable<ComboListItem> OrderTypes => Lists.StockItemOrders;


        private IOrder<StockItemSimple, StockItemSimpleQueryParamsBase> selectedOrder;
        public IOrder<StockItemSimple, StockItemSimpleQueryParamsBase> SelectedOrder
        {
            get
            {
                // Each OrderTypes entry carries an order object in its Id, so the first entry is
                // the default; First throws if the list is empty.
                return selectedOrder
                       ?? ( selectedOrder = (IOrder<StockItemSimple, StockItemSimpleQueryParamsBase>) OrderTypes.First().Id );
            }

            set
            {
                // Interface-typed values compare by reference, so picking the same order instance
                // again does nothing and causes no reload.
                if( selectedOrder == value )
                {
                    return;
                }

                // A null selection is ignored, so once an order is set it can never be cleared.
                if( value == null) {
                    return;
                }

                // The field is assigned before ReloadItems so the reload already sees the new
                // order.
                selectedOrder = value;
                this.ReloadItems();
                this.RaisePropertyChanged();
                this.RaisePropertyChanged( nameof( IsGrouped ) );
            }
        }

        protected readonly INavigationService NavigationService;
        #endregion PROPERTIES

        #region CONTRUCTOR

        public StockItemsPageViewModel( INavigationService navigationService ) {
            NavigationService = navigationService;
        }

        #endregion CONTRUCTOR

        #region METHODS

        protected override StockItemSimpleLoadQueryParams SetupQueryParams( int skip, int take )
        {
            // Starts from the base paging parameters (for example skip 40, take 20) and adds the
            // selling price and order, reading both through their getters so their defaults are
            // resolved first.
            var queryParams = base.SetupQueryParams( skip, take );
            queryParams.SellingPriceGuid = this.SelectedSellingPriceId;
            queryParams.Order = this.SelectedOrder;
            return queryParams;
        }

        protected override IOrderedEnumerable<StockItemSimple> SortItems( IEnumerable<StockItemSimple> items )
        {
            // Sorting and group titles both come from the selected order, so swapping the order
            // changes both together.
            return this.SelectedOrder.SortItems( items );
        }

        protected override StockItemGridRowGroup GetGroupedCollection( IGrouping<string, StockItemSimple> grouping )
        {
            return new StockItemGridRowGroup( grouping.Key, grouping );
        }

        protected override string GetGroupTitle( StockItemSimple entity )
        {
            return this.SelectedOrder.GetGroupTitle( entity );
        }


        #endregion METHODS

        #region NAVIGATION

        /// <summary>
        /// Reads stockItem.Id, so the command parameter must not be null; the current selling price
        /// id goes along under "SellingPriceId".
        /// </summary>
        private async void ShowStockItemDetail( StockItemSimple stockItem ) {
            var navigationParams = new NavigationParameters
            {
                {"StockItem", stockItem.Id},
                {"SellingPriceId", this.SelectedSellingPriceId}
            };
            await NavigationService.NavigateToAsync("StockItemDetailPage", navigationParams);
        }

        #endregion NAVIGATION

        #region SELLING PRICE PROPERTIES

        private SellingPriceRepository sellingPriceRepository;

        private SellingPriceRepository SellingPriceRepository
        {
            get { return sellingPriceRepository ?? ( sellingPriceRepository = ContainerProvider.Resolve<SellingPriceRepository>() ); }
        }

        private IEnumerable<SellingPrice> sellingPrices;

        public IEnumerable<SellingPrice> SellingPrices
        {
            // Loaded on first access and cached; an empty result makes CanShowSellingPriceToolbar
            // false.
            get { return sellingPrices ?? ( sellingPrices = SellingPriceRepository.GetValidAndInCzCurrencyOrdered() ); }
        }

        public bool CanShowSellingPriceToolbar
        {
            get { return this.SellingPrices.Any(); }
        }

        private Guid? selectedSellingPriceId;

        public Guid? SelectedSellingPriceId
        {
            // Taken from SellingPriceService on first read; if the service returns null the field
            // stays null and the service is asked again on each read.
            get => selectedSellingPriceId ?? ( selectedSellingPriceId = ContainerProvider.Resolve<SellingPriceService>().GetSelectedSellingPriceId() );
            set
            {
                // Compares against the property, not the field, so the first set is checked
                // against the service default, and setting that same id causes no reload.
                if( SelectedSellingPriceId == value )
                {
                    return;
                }

                if( value == null ) {
                    return;
                }

                this.selectedSellingPriceId = value;
                this.ReloadItems();
                this.RaisePropertyChanged();
            }
        }

        #endregion SELLING PRICE PROPERTIES
    }
}
