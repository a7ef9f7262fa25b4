/*
 * A group of DelayedDocumentGridRow items that adds a total of their prices on top of the shared
 * titled-group behaviour.
 */
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.GridRowGroups
{
    public class DelayedDocumentGridRowGroup: GridRowGroupBase<DelayedDocumentGridRow>
    {
        public DelayedDocumentGridRowGroup(): base()
        {
        }

        public DelayedDocumentGridRowGroup(string title, IEnumerable<DelayedDocumentGridRow> collection)
            :base(title, collection)
        {
        }

        public decimal TotalAmount
        {
            get
            {
                // Summed again on every read from the current items, so it follows adds and
                // removes; an empty group gives 0.
                return Items.Sum(r => r.TotalPrice);
            }
        }
    }
}
