/*
 * Issue slip list toolbar, whose filter button navigates to the issue slip filter page.
 */
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.Services.ActionToolbars
{
    public class IssueSlipListActionToolbarProvider : DocumentListActionToolbarProviderBase<IssueSlip, IssueSlipItem, IssueSlipFilter>
    {
        public override string FilterNavigationPageName => "IssueSlipFilterPage";
    }
}
