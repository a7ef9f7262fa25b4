/*
 * Serves issue slips through the document base, naming IssueSlipDeleted as the deleted-document
 * code.
 */
using ralsaLio.Api.Models.Documents.IssueSlip;

namespace ralsaLio.Api.Services.DocumentApiServices
{
    public class IssueSlipApiService : DocumentApiServiceBase<IssueSlipDto, IssueSlipItemDto>
    {
        public override ErrorCode DeletedDocumentErrorCode => ErrorCode.IssueSlipDeleted;
    }
}
