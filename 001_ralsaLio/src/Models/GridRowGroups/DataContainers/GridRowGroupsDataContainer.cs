/*
 * A concrete report data container that adds nothing to the base beyond a period type and row
 * entities.
 */
using ralsaLio.Models.GridRows.GridRowEntities;

namespace ralsaLio.Models.GridRowGroups.DataContainers
{
    public class GridRowGroupsDataContainer<TGridRowEntity> : GridRowGroupsDataContainerBase<TGridRowEntity> where TGridRowEntity : IReportGridRowEntity { }
}
