/*
 * Groups and orders item report entities into ItemGridRow objects according to a DocumentOrderType
 * chosen by the caller.
 */
using ralsaLio.Constants;
using ralsaLio.Models.GridRows;
using ralsaLio.Models.GridRows.GridRowEntities;
using System.Collections.Generic;

namespace ralsaLio.Models.GridRowGroups.Factories.Reports
{
    public interface IDocumentItemsGridRowGroupFactory
    {
        IEnumerable<ItemGridRow> GroupAndOrderHistoryDocumentItems(IEnumerable<ItemReportGridRowEntity> itemsGridRows, DocumentOrderType documentOrder);
    }
}
