/*
 * Items report tab: the shared report tab logic, with ItemReportGridRowEntity rows grouped by a
 * container that also carries the parent's document order type.
 */
using System.Linq;
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.Reports.Tabs;

namespace ralsaLio.ViewModels.Reports.Tabs
{
    [BindViewModelToView(typeof(ItemsReportPage))]
    public class DocumentItemsReportTabPageViewModel : ReportTabPageViewModelBase<ItemReportGridRowEntity,
        GridRowGroupsWithOrderDataContainer<ItemReportGridRowEntity>>
    {
        public DocumentItemsReportTabPageViewModel(ReportsPageViewModel parentViewModel)
            : base(parentViewModel)
        {
        }

        protected override GridRowGroupsWithOrderDataContainer<ItemReportGridRowEntity> GetGridRowGroupsDataCotainer()
        {
            var groupsContainer = base.GetGridRowGroupsDataCotainer();
            // Called through the base InitializeGrid, so each regrouping uses the order type
            // current at that time.
            groupsContainer.DocumentOrder = ParentViewModel.SelectedOrderType;

            return groupsContainer;
        }

        public override async void OnParentPropertyChanged(string propertyName)
        {
            base.OnParentPropertyChanged(propertyName);

            if (propertyName == nameof(ParentViewModel.SelectedOrderType))
            {
                // With no rows loaded there is nothing to regroup; the next load groups with the
                // new order anyway.
                if (!GridRowEntityCollection.Any())
                    return;

                using (DoWithBusyAction())
                    await InitializeGrid();
            }
        }
    }
}
