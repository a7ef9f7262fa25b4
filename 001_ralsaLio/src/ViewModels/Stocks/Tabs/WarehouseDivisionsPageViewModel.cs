/*
 * Drives the warehouse divisions grid like the stock items tab but without a selling price. The
 * selected order sets the query order, the sorting, the group titles and whether the grid is
 * grouped. Setting SelectedOrder to a different non-null instance stores it, reloads the items and
 * raises IsGrouped. The default order is the object held in the Id of the first OrderTypes entry,
 * and First throws if that list is empty.
 */
using ralsaLio.Models;
using ralsaLio.Models.GridRowGroups;
using ralsaLio.Models.Orders;
using ralsaLio.Models.QueryParams;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.Views.Stocks.Tabs;
using Prism.Commands;
using System.Collections.Generic;
using System.Linq;
namespace ralsaLio.ViewModels.Stocks.Tabs
{
    [BindViewModelToView( typeof( WarehouseDivisionsPage ) )]
    public class WarehouseDivisionsPageViewModel : ralsaLio.ViewModels.BaseViewModels.GridPageViewModelBase<WarehouseDivisionSimple, WarehouseDivisionService, WarehouseDivisionQueryParams, WarehouseDivisionGridRowGroup>
    {
        #region PROPERTIES

        public override string NoRecordsText
        {
            get { return Strings.NoAvailableWarehouseDivisions; }
        }

        /// <summary>
        /// Typy takání
        /// </summary>
        public IEnumerable<ComboListItem> OrderTypes => Lists.WarehouseDivisionOrders;


        private IOrder<WarehouseDivisionSimple, WarehouseDivisionQueryParams> selectedOrder;
        public IOrder<WarehouseDivisionSimple, WarehouseDivisionQueryParams> SelectedOrder
        {
            get
            {
                return selectedOrder
                       ?? ( selectedOrder = (IOrder<WarehouseDivisionSimple, WarehouseDivisionQueryParams>) OrderTypes.First().Id );
            }

            set
            {
                // Compares by reference, so the same order instance is ignored; a null value never
                // clears the selection.
                if( selectedOrder == value )
                {
                    return;
                }

                if( value == null ) {
                    return;
                }

                // Stored before ReloadItems so the reload builds its query with the new order.
                selectedOrder = value;
                this.ReloadItems();
                this.RaisePropertyChanged();
                this.RaisePropertyChanged( nameof( IsGrouped ) );
            }
        }
        #endregion PROPERTIES

        protected override WarehouseDivisionQueryParams SetupQueryParams( int skip, int take )
        {
            var queryParams = base.SetupQueryParams( skip, take );
            // Only the order is added on top of the base skip and take parameters.
            queryParams.Order = this.SelectedOrder;
            return queryParams;
        }

        protected override IOrderedEnumerable<WarehouseDivisionSimple> SortItems( IEnumerable<WarehouseDivisionSimple> items ) {
            return this.SelectedOrder.SortItems( items );
        }

        protected override WarehouseDivisionGridRowGroup GetGroupedCollection( IGrouping<string, WarehouseDivisionSimple> grouping ) {
            return new WarehouseDivisionGridRowGroup( grouping.Key, grouping );
        }

        protected override string GetGroupTitle( WarehouseDivisionSimple entity ) {
            return this.SelectedOrder.GetGroupTitle( entity );
        }

        public override bool IsGrouped
        {
            get { return this.SelectedOrder.IsGrouped; }
        }

        /// <summary>
        /// Puts a new empty instance in GroupedCollection instead of clearing the existing one, so
        /// any reference still held to the previous collection keeps the old groups.
        /// </summary>
        protected override void RemoveAllItemsFromCollection()
        {
            this.GroupedCollection = new RangeSupportObservableCollection<WarehouseDivisionGridRowGroup>();
        }
    }
}
