/*
 * Builds item report groups. For each date group it merges item entities into ItemGridRow totals
 * and sorts them by the container's DocumentOrder. It then wraps them in a GridRowGroup with the
 * container's period type and the date. GroupAndOrderHistoryDocumentItems is public, so the same
 * merging and ordering can be applied to any list of entities.
 */
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRows;
using ralsaLio.Models.GridRows.GridRowEntities;

namespace ralsaLio.Models.GridRowGroups.Factories.Reports
{
    public class DocumentItemsGridRowGroupFactory
        : GridRowGroupFactoryBase<ItemReportGridRowEntity, GridRowGroupsWithOrderDataContainer
            <ItemReportGridRowEntity>>,
            IDocumentItemsGridRowGroupFactory
    {
        #region Constructors

        public DocumentItemsGridRowGroupFactory() { }

        #endregion

        #region Overrides

        protected override GridRowGroup GroupGridRows(IGrouping<System.DateTime, ItemReportGridRowEntity> dateGroup,
            GridRowGroupsWithOrderDataContainer<ItemReportGridRowEntity> dataContainer)
        {
            var itemsGridRows = GroupAndOrderHistoryDocumentItems(dateGroup, dataContainer.DocumentOrder);
            var gridRowGroup = new GridRowGroup(dataContainer.PeriodType, itemsGridRows, dateGroup.Key);
            return gridRowGroup;
        }

        #endregion

        #region Public methods

        public IEnumerable<ItemGridRow> GroupAndOrderHistoryDocumentItems(IEnumerable<ItemReportGridRowEntity> itemsGridRows, DocumentOrderType documentOrder)
        {
            // Entities merge when template id, text and unit of measurement all match.
            // ItemTemplateId is not copied to the row, so two rows can show the same Name. For
            // example, quantities 1 and 2 with PriceWithVat 30 and 60 give one row with Quantity 3
            // and Amount 90. The query is deferred until it is enumerated.
            var itemsGroup = itemsGridRows
                    .GroupBy(i => new { i.ItemTemplateId, i.Text, i.UnitOfMeasurement })
                    .Select(i => new ItemGridRow
                    {
                        Name = i.Key.Text,
                        Quantity = i.Sum(j => j.Quantity),
                        UnitOfMeasurement = i.Key.UnitOfMeasurement,
                        Price = i.Sum(j => j.Price),
                        Amount = i.Sum(j => j.PriceWithVat)
                    });
            return OrderItemsGridRows(itemsGroup, documentOrder);
        }

        #endregion

        #region Private methods

        private IEnumerable<ItemGridRow> OrderItemsGridRows(IEnumerable<ItemGridRow> itemsGridRows,
            DocumentOrderType orderType)
        {
            // The switch runs when this method is called, so an unhandled order type throws at
            // once, while the sort itself waits for enumeration.
            switch (orderType)
            {
                case DocumentOrderType.NameAsc:
                    return itemsGridRows.OrderBy(x => x.Name);
                case DocumentOrderType.NameDesc:
                    return itemsGridRows.OrderByDescending(x => x.Name);
                case DocumentOrderType.QuantityAsc:
                    return itemsGridRows.OrderBy(x => x.Quantity);
                case DocumentOrderType.QuantityDesc:
                    return itemsGridRows.OrderByDescending(x => x.Quantity);
                // Price ordering sorts by Amount, the summed price with VAT, not by Price.
                case DocumentOrderType.PriceAsc:
                    return itemsGridRows.OrderBy(x => x.Amount);
                case DocumentOrderType.PriceDesc:
                    return itemsGridRows.OrderByDescending(x => x.Amount);
                default:
                    throw new EnumValueNotImplementedException<DocumentOrderType>(orderType);
            }
        }

        #endregion
    }
}
