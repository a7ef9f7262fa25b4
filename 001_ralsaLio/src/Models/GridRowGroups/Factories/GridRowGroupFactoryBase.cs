/*
 * Turns a container of report entities into dated groups. Each entity goes into a bucket keyed by
 * the start of the period its calendar day falls in, and the buckets are ordered newest first.
 * Each bucket is then handed, together with the container, to the subclass's GroupGridRows. The
 * factory keeps no fields, so results depend only on the container passed in.
 */
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Utils.Attributes;
using ralsaLio.Utils.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models.GridRowGroups.Factories
{
    [IocRegisterIncludingInterfacesAsSingleton]
    public abstract class GridRowGroupFactoryBase<TGridRowEntity, TGridRowGroupsDataCotainer> : IGridRowGroupFactory<TGridRowEntity, TGridRowGroupsDataCotainer>
        where TGridRowEntity : IReportGridRowEntity
        where TGridRowGroupsDataCotainer : GridRowGroupsDataContainerBase<TGridRowEntity>
    {
        /// <summary>
        /// Receives one period bucket, whose Key is the period start, plus the whole container for
        /// settings such as PeriodType.
        /// </summary>
        protected abstract GridRowGroup GroupGridRows(IGrouping<DateTime, TGridRowEntity> dateGroup, TGridRowGroupsDataCotainer dataContainer);

        public IEnumerable<GridRowGroup> GetGridRowGroups(TGridRowGroupsDataCotainer gridRowGroupsDataContainer)
        {
            // Select is deferred, so GroupGridRows runs only when the result is enumerated, and
            // runs again on each new enumeration.
            return gridRowGroupsDataContainer
                .GridRowEntities
                .GroupBy(entity => entity.Date.Date.GetStartOfPeriod(gridRowGroupsDataContainer.PeriodType))
                .OrderByDescending(group => group.Key)
                .Select(group => GroupGridRows(group, gridRowGroupsDataContainer));
        }
    }
}
