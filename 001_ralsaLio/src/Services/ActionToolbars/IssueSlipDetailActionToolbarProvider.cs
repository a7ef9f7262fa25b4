/*
 * Binds the detail toolbar base to issue slips and their items.
 */
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.Services.ActionToolbars
{
    class IssueSlipDetailActionToolbarProvider : DocumentDetailActionToolbarProviderBase<IssueSlip, IssueSlipItem>
    {
    }
}
