/*
 * Generic factory turning a row-entity data container into GridRowGroup objects.
 */
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRows.GridRowEntities;
using System.Collections.Generic;

namespace ralsaLio.Models.GridRowGroups.Factories
{
    /// <summary>
    /// The container parameter is contravariant, so a factory for a base container also serves
    /// derived ones.
    /// </summary>
    public interface IGridRowGroupFactory<TGridRowEntity, in TGridRowGroupsDataCotainer>
        where TGridRowEntity : IReportGridRowEntity
        where TGridRowGroupsDataCotainer : GridRowGroupsDataContainerBase<TGridRowEntity>
    {
        IEnumerable<GridRowGroup> GetGridRowGroups(TGridRowGroupsDataCotainer gridRowGroupsDataCotainer);
    }
}
