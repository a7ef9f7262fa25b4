/*
 * Builds payment report groups. Each date group's entities become PaymentGridRow rows, and rows
 * with the same name are merged into totals. The result is wrapped in a GridRowGroup with the
 * container's period type and the date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRows;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Resources;

namespace ralsaLio.Models.GridRowGroups.Factories.Reports
{
    public class PaymentMethodGridRowGroupFactory : GridRowGroupFactoryBase<PaymentReportGridRowEntity, GridRowGroupsDataContainer<PaymentReportGridRowEntity>>
    {
        #region Overrides

        protected override GridRowGroup GroupGridRows(IGrouping<DateTime, PaymentReportGridRowEntity> dateGroup, GridRowGroupsDataContainer<PaymentReportGridRowEntity> dataContainer)
        {
            var gridRows = GroupGridRows(dateGroup.Select(i => new PaymentGridRow(i)));
            var gridRowGroup = new GridRowGroup(dataContainer.PeriodType, gridRows, dateGroup.Key);
            return gridRowGroup;
        }

        #endregion

        #region Private methods

        private IEnumerable<GridRowBase> GroupGridRows(IEnumerable<PaymentGridRow> paymentGridRows)
        {
            return paymentGridRows
                .GroupBy(i => i.Name ?? string.Empty)
                .Select(i =>
                {
                    var paymentGridRow = new PaymentGridRow
                    {
                        Name = i.Key,
                        Amount = i.Sum(j => j.Amount),
                        NumberOfUnits = i.Any(j => j.NumberOfUnits.HasValue)
                            ? i.Sum(j => j.NumberOfUnits.GetValueOrDefault())
                            : default(decimal?)
                    };
                    return paymentGridRow;
                })
                .OrderBy(i => i.Name.Equals(Strings.Refunded, StringComparison.CurrentCulture))
                .ThenBy(i => i.Name, StringComparer.CurrentCultureIgnoreCase);
        }

        #endregion
    }
}
