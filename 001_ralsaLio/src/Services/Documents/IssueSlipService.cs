/*
 * Document service for issue slips and their items, using the shared base behavior unchanged.
 */
using ralsaLio.Database;
using ralsaLio.Models.Documents.IssueSlip;

namespace ralsaLio.Services.Documents
{
	public class IssueSlipService : DocumentServiceBase<IssueSlip, IssueSlipItem>
	{
	}
}
