/*
 * Counts issue slips against their limit, naming them in messages with the localized issue slip
 * string.
 */
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Resources;

namespace ralsaLio.Services.RecordCountService
{
	public class IssueSlipAgendaRecordCountService : AgendaRecordCountServiceBase<IssueSlip>
	{
		protected override string RecordTypeName => Strings.IssueSlip;
	}
}
