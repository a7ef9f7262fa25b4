/*
 * A grid row for issue slips that adds nothing to the base row.
 */
using ralsaLio.Constants;

namespace ralsaLio.Models.Documents.IssueSlip
{
    public class IssueSlipGridRow : DocumentGridRowBase
    {
        public IssueSlipGridRow()
        {
        }
    }
}
