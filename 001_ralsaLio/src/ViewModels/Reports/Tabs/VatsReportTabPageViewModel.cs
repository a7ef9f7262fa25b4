/*
 * VAT report tab: the shared report tab logic applied to VatReportGridRowEntity rows with the
 * plain grouping container, bound to the VatsReportPage view.
 */
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.Reports.Tabs;

namespace ralsaLio.ViewModels.Reports.Tabs
{
    [BindViewModelToView(typeof(VatsReportPage))]
    public class VatsReportTabPageViewModel : ReportTabPageViewModelBase<VatReportGridRowEntity,
        GridRowGroupsDataContainer<VatReportGridRowEntity>>
    {
        public VatsReportTabPageViewModel(ReportsPageViewModel parentViewModel)
            : base(parentViewModel)
        {
        }
    }
}
