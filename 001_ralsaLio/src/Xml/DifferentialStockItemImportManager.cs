/*
 * Stock item import for a differential export. The request carries a diff-export element set to
 * true, and nothing is returned for marking as deleted. Instead of clearing whole child
 * repositories, it removes only the records tied to the imported stock items before the base class
 * saves the new ones. Selling prices and warehouse categories are cleared per stock item. Child
 * and tied stock items, with their selling prices, are cleared for all ids in
 * IdsOfImportedEntities.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ralsaLio.Constants.Xml;
using ralsaLio.Models;
using ralsaLio.Models.Helpers;
using ralsaLio.Repositories.CompanyDatabase;

namespace ralsaLio.Xml
{
    public class DifferentialStockItemImportManager : StockItemImportManager
    {
        protected override List<IdPhIdHolder> MarkMissingEntitiesAsDeleted(List<IdPhIdHolder> previousStoredEntities)
        {
            return new List<IdPhIdHolder>();
        }

        protected override XElement GetDiffExportElement()
        {
            return new XElement(CashBoxXmlName.RalsaLioDiffExport, true);
        }

        protected override void DeleteAllEntitiesInRelatedRepositories()
        {
            // Deleting all entities in stock item children repositories is not needed, only the related ones (by stockItemId)
        }

        /// <summary>
        /// Removing first means the base save writes this item's selling prices onto an empty set
        /// for that item.
        /// </summary>
        protected override void SaveStockItemSellingPrices(StockItem stockItem)
        {
            StockItemSellingPriceRepository.DeleteSellingPricesOfStockItem(stockItem.Id);
            base.SaveStockItemSellingPrices(stockItem);
        }

        /// <summary>
        /// Same pattern as selling prices: this item's warehouse category links are deleted, then
        /// the base saves the imported ones.
        /// </summary>
        protected override void SaveStockItemWarehouseCategories(StockItem stockItem)
        {
            StockItemToWarehouseCategoryRepository.DeleteWarehouseCategoriesOfStockItem(stockItem.Id);
            base.SaveStockItemWarehouseCategories(stockItem);
        }

        protected override void SaveStockItemToStockItemChildren(IEnumerable<StockItemToStockItemChild> stockItemToStockItemChildren, 
            IEnumerable<StockItemChildSellingPriceToImport> stockItemChildSellingPricesToImport)
        {
            // Removes children of every imported stock item in one call before the base saves the
            // new links.
            RemoveChildStockItemsRelatedToImportedStockItems(IdsOfImportedEntities);
            base.SaveStockItemToStockItemChildren(stockItemToStockItemChildren, stockItemChildSellingPricesToImport);
        }

        /// <summary>
        /// Tied stock items are only removed here, for the imported ids; nothing is saved.
        /// </summary>
        protected override void DeleteTiedStockItemsRelatedToImportedStockItems()
        {
            RemoveTiedStockItemsRelatedToImportedStockItems(IdsOfImportedEntities);
        }

        #region [== Helper Methods ==]

        private void RemoveChildStockItemsRelatedToImportedStockItems(IEnumerable<Guid> idsOfImportedStockItems)
        {
            ((StockItemRepository)(object)Repository).DeleteRelatedChildStockItemsAndTheirSellingPrices(idsOfImportedStockItems);
        }

        private void RemoveTiedStockItemsRelatedToImportedStockItems(IEnumerable<Guid> idsOfImportedStockItems)
        {
            ((StockItemRepository)(object)Repository).DeleteRelatedTiedStockItemsAndTheirSellingPrices(idsOfImportedStockItems);
        }

        #endregion
    }
}
