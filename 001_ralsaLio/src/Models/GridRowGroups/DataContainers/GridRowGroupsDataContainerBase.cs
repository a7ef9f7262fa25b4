/*
 * Common input for the report grid row group factories: the period type passed to each
 * GridRowGroup and the entities to be grouped.
 */
using System.Collections.Generic;
using ralsaLio.Constants;
using ralsaLio.Models.GridRows.GridRowEntities;

namespace ralsaLio.Models.GridRowGroups.DataContainers
{
    public abstract class GridRowGroupsDataContainerBase<TGridRowEntity> where TGridRowEntity : IReportGridRowEntity
    {
        public PeriodType PeriodType { get; set; }
        public IEnumerable<TGridRowEntity> GridRowEntities { get; set; }
    }
}
