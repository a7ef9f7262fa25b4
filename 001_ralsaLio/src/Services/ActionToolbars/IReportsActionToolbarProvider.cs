/*
 * Exposes the period type and ordering currently selected on a reports toolbar.
 */
using ralsaLio.Constants;

namespace ralsaLio.Services.ActionToolbars
{
    public interface IReportsActionToolbarProvider
    {
        PeriodType SelectedPeriodType { get; set; }
        DocumentOrderType SelectedOrderType { get; set; }
    }
}
