/*
 * Grid service for issue slip rows; all of its behavior comes from DocumentGridServiceBase.
 */
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.QueryParams;

namespace ralsaLio.Services.Documents
{
	public class IssueSlipGridService : DocumentGridServiceBase<IssueSlipGridRow, DocumentFilterQueryParams, IssueSlip, IssueSlipItem>
	{
	}
}
