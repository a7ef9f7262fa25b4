/*
 * Builds the document report's groups: each period bucket becomes a GridRowGroup of
 * DocumentGridRow rows, newest first.
 */
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRows;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Utils.Attributes;
using System.Linq;

namespace ralsaLio.Models.GridRowGroups.Factories.Reports
{
    public class DocumentGridRowGroupFactory : GridRowGroupFactoryBase<DocumentReportGridRowEntity, GridRowGroupsDataContainer<DocumentReportGridRowEntity>>
    {
        protected override GridRowGroup GroupGridRows(IGrouping<System.DateTime, DocumentReportGridRowEntity> dateGroup, GridRowGroupsDataContainer<DocumentReportGridRowEntity> dataContainer)
        {
            var gridRows = dateGroup
                .Select(entity => new DocumentGridRow(entity))
                .OrderByDescending(i => i.Date)
                .ThenByDescending(i => i.DocumentNumber);

            // The group is stamped with the container's period type and the bucket's period start.
            return new GridRowGroup(dataContainer.PeriodType, gridRows, dateGroup.Key, false);
        }
    }
}
