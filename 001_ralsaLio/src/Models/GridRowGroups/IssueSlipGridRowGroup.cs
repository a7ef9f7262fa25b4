/*
 * Groups IssueSlipGridRow rows under a title; both constructors only forward to GridRowGroupBase,
 * which supplies the Guid-based duplicate settings.
 */
using ralsaLio.Models.Documents.IssueSlip;
using System.Collections.Generic;

namespace ralsaLio.Models.GridRowGroups
{
    public class IssueSlipGridRowGroup: GridRowGroupBase<IssueSlipGridRow>
    {
        public IssueSlipGridRowGroup(): base()
        {
        }

        public IssueSlipGridRowGroup(string title, IEnumerable<IssueSlipGridRow> collection)
            :base(title, collection)
        {
        }
    }
}
