/*
 * Groups WarehouseDivisionSimple rows under a title; both constructors only forward to
 * GridRowGroupBase and its Guid-based duplicate settings.
 */
using System.Collections.Generic;

namespace ralsaLio.Models.GridRowGroups
{
    public class WarehouseDivisionGridRowGroup : GridRowGroupBase<WarehouseDivisionSimple>
    {
        public WarehouseDivisionGridRowGroup() : base()
        {
        }

        public WarehouseDivisionGridRowGroup(string title, IEnumerable<WarehouseDivisionSimple> collection) : base(title, collection)
        {
        }
    }
}
