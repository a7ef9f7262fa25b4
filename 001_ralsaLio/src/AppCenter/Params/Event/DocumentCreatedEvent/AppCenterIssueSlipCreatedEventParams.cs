/*
 * Document-created event parameters for issue slips; the document type is always the fixed name
 * IssueSlip, whatever the document holds.
 */
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.AppCenter.Params.Event.DocumentCreatedEvent
{
    public class AppCenterIssueSlipCreatedEventParams : AppCenterDocumentCreatedEventParamsBase<IssueSlip, IssueSlipItem>
    {
        public AppCenterIssueSlipCreatedEventParams(IssueSlip issueSlip) : base(issueSlip)
        {
        }

        protected override string GetDocumentType(IssueSlip issueSlip) => nameof(IssueSlip);
    }
}
