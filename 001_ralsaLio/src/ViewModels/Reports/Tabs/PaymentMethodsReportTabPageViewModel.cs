/*
 * Payment methods report tab: binds the shared report tab logic to PaymentReportGridRowEntity
 * rows, the plain grouping container and the PaymentMethodsReportPage view, and adds no behaviour
 * of its own.
 */
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.Reports.Tabs;

namespace ralsaLio.ViewModels.Reports.Tabs
{
    [BindViewModelToView(typeof(PaymentMethodsReportPage))]
    public class PaymentMethodsReportTabPageViewModel : ReportTabPageViewModelBase<PaymentReportGridRowEntity,
        GridRowGroupsDataContainer<PaymentReportGridRowEntity>>
    {
        public PaymentMethodsReportTabPageViewModel(ReportsPageViewModel parentViewModel)
            : base(parentViewModel)
        {
        }
    }
}
