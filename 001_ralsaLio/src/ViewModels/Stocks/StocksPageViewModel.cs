/*
 * Builds the stocks page as a container with two tabs, a stock items grid and a warehouse
 * divisions grid. Each tab view model is created on first access to its property and then reused.
 * InitializeTabPageCollection adds them in that order.
 */
using ralsaLio.Navigation;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using ralsaLio.Events;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.ViewModels.Stocks.Tabs;

namespace ralsaLio.ViewModels.Stocks
{
    public class StocksPageViewModel : ralsaLio.ViewModels.BaseViewModels.ReadOnlyPageWithTabsViewModelBase<BaseViewModels.ViewModelWithBusyFlagSupportBase>
    {
        private StockItemsPageViewModel stockItemsPageViewModel;

        public StockItemsPageViewModel StockItemsPageViewModel
        {
            // Gets this page's navigation service so the tab can open the stock item detail page;
            // the divisions tab is built without one.
            get { return stockItemsPageViewModel ?? ( stockItemsPageViewModel = new StockItemsPageViewModel( this.NavigationService ) ); }
        }

        private WarehouseDivisionsPageViewModel warehouseDivisionsPageViewModel;

        public WarehouseDivisionsPageViewModel WarehouseDivisionsPageViewModel
        {
            get { return warehouseDivisionsPageViewModel ?? ( warehouseDivisionsPageViewModel = new WarehouseDivisionsPageViewModel() ); }
        }

        public StocksPageViewModel( INavigationService navigationService )
        :base( navigationService )
        {
        }

        public override void InitializeTabPageCollection()
        {
            TabPageCollection.Add( StockItemsPageViewModel );
            TabPageCollection.Add( WarehouseDivisionsPageViewModel );
        }
    }
}
