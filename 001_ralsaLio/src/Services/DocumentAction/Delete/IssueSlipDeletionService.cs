/*
 * Deletion service for issue slips; all of its behaviour comes from the generic base.
 */
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.Services.DocumentAction.Delete
{
    public class IssueSlipDeletionService : DocumentDeletionServiceBase<IssueSlip, IssueSlipItem>
    {
    }
}
