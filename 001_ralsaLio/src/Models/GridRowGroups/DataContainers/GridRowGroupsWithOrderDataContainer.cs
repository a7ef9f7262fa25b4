/*
 * A report data container that also carries the DocumentOrderType used to sort item rows within
 * each group.
 */
using ralsaLio.Constants;
using ralsaLio.Models.GridRows.GridRowEntities;

namespace ralsaLio.Models.GridRowGroups.DataContainers
{
    public class GridRowGroupsWithOrderDataContainer<TGridRowEntity> : GridRowGroupsDataContainerBase<TGridRowEntity> where TGridRowEntity : IReportGridRowEntity
    {
        public DocumentOrderType DocumentOrder { get; set; }
    }
}
