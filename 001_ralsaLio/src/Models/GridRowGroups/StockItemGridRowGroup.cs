/*
 * Groups StockItemSimple rows under a title; both constructors only forward to GridRowGroupBase
 * and its Guid-based duplicate settings.
 */
using System.Collections.Generic;

namespace ralsaLio.Models.GridRowGroups
{
    public class StockItemGridRowGroup : GridRowGroupBase<StockItemSimple>
    {
        public StockItemGridRowGroup() : base()
        {
        }

        public StockItemGridRowGroup(string title, IEnumerable<StockItemSimple> collection) : base(title, collection)
        {
        }
    }   
}
