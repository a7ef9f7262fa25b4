/*
 * Stores delayed documents together with their item and payment rows, which live in two child
 * tables keyed by MasterId and DelayedDocumentId. Get rebuilds a document from all three tables.
 * Inserting a document with its children, and deleting one document or all of them, run inside
 * DoInTransaction so parent and children change together. Insert and Update keep AccountNormalized
 * in step with Account for grid sorting. The other queries sum item quantities per stock item,
 * skipping Text items, and find and remove items whose stock item has no row or is marked deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Models.Extensions;
using ralsaLio.Models.Helpers;
using SQLite;
using Velsara.Common.Extensions;
using Unity;

namespace ralsaLio.Repositories.CompanyDatabase
{
    public class DelayedDocumentRepository : CompanyDatabaseRepositoryBase<DelayedDocument>
    {
        [InjectionConstructor]
        public DelayedDocumentRepository()
        {
        }
        
        public DelayedDocumentRepository(DatabaseConnection connection) : base(connection)
        {
        }
        
        /// <summary>
        /// Creates the two child tables as well as the document table.
        /// </summary>
        public override void Initialize()
        {
            Connection.CreateTable<DelayedDocument>();
            Connection.CreateTable<DelayedDocumentItem>();
            Connection.CreateTable<DelayedDocumentPayment>();
        }

        /// <summary>
        /// Items and Payments are cleared before being filled, so the lists hold exactly the child
        /// rows stored for this id, whatever the base Get left in them. A missing document returns
        /// null and runs no child queries.
        /// </summary>
        public override DelayedDocument Get(Guid id)
        {
            var delayedDocument = base.Get(id);

            if (delayedDocument != null)
            {
                delayedDocument.Items.Clear();
                delayedDocument.Items.AddRange(GetItems(id));

                delayedDocument.Payments.Clear();
                delayedDocument.Payments.AddRange(GetPayments(id));
            }

            return delayedDocument;
        }

        public List<DelayedDocumentItem> GetItems(Guid documentId)
        {
            return Connection.Table<DelayedDocumentItem>()
                .Where(i => i.MasterId == documentId)
                .ToList();
        }

        private List<DelayedDocumentPayment> GetPayments(Guid documentId)
        {
            return Connection.Table<DelayedDocumentPayment>()
                .Where(i => i.DelayedDocumentId == documentId)
                .ToList();
        }

        /// <summary>
        /// The aliases map DelayDate to Date and InternalNote to DelayReason on the grid row.
        /// Sorting happens in memory after the query: first by AccountNormalized, then newest Date
        /// first within an account.
        /// </summary>
        public IEnumerable<DelayedDocumentGridRow> GetAllGridRows()
        {
            return Connection.Query<DelayedDocumentGridRow>($"SELECT " +
                                                            $"{nameof(DelayedDocument.Id)}," +
                                                            $"{nameof(DelayedDocument.DelayDate)} AS Date," +
                                                            $"{nameof(DelayedDocument.TotalPrice)}," +
                                                            $"{nameof(DelayedDocument.InternalNote)} AS DelayReason," +
                                                            $"{nameof(DelayedDocument.Account)}," +
                                                            $"{nameof(DelayedDocument.AccountNormalized)}," +
                                                            $"{nameof(DelayedDocument.Name)}," +
                                                            $"{nameof(DelayedDocument.CompanyName)} " +
                                                            $"FROM {nameof(DelayedDocument)};")
                                         .OrderBy(i => i.AccountNormalized)
                                         .ThenByDescending(i => i.Date)
                                         .ToList();
        }

        public override DelayedDocument Insert(DelayedDocument entity)
        {
            SetNormalizedProperties(entity);

            return base.Insert(entity);
        }

        public override DelayedDocument Update(DelayedDocument entity)
        {
            SetNormalizedProperties(entity);

            return base.Update(entity);
        }

        private void SetNormalizedProperties(DelayedDocument entity)
        {
            entity.AccountNormalized = entity.Account.NormalizeForSearch();
        }

        /// <summary>
        /// The child tables are emptied before the documents, all in one transaction.
        /// </summary>
        public override void DeleteAll()
        {
            DoInTransaction(() =>
            {
                Connection.DeleteAll<DelayedDocumentItem>();
                Connection.DeleteAll<DelayedDocumentPayment>();

                base.DeleteAll();
            });
        }

        /// <summary>
        /// Removes the document's items and payments first and then the document, all in one
        /// transaction.
        /// </summary>
        public override void Delete(Guid id)
        {
            DoInTransaction(() =>
            {
                Connection.Execute($"DELETE FROM {nameof(DelayedDocumentItem)} " +
                                                   $"WHERE {nameof(DelayedDocumentItem.MasterId)} = '{id}'");

                Connection.Execute($"DELETE FROM {nameof(DelayedDocumentPayment)} " +
                                   $"WHERE {nameof(DelayedDocumentPayment.DelayedDocumentId)} = '{id}'");

                base.Delete(id);
            });
        }

        /// <summary>
        /// The document is inserted first, through this class's Insert so its normalized account is
        /// set. Its new Id is then written into each item's MasterId and each payment's
        /// DelayedDocumentId before that child row is inserted.
        /// </summary>
        public void InsertDocumentWithItemsAndPayments(DelayedDocument delayedDocument)
        {
            DoInTransaction(() =>
            {
                var createdDocument = Insert(delayedDocument);

                foreach (var documentItem in delayedDocument.Items)
                {
                    documentItem.MasterId = createdDocument.Id;
                    Connection.Insert(documentItem);
                }

                foreach (var documentPayment in delayedDocument.Payments) 
                {
                    documentPayment.DelayedDocumentId = createdDocument.Id;
                    Connection.Insert(documentPayment);
                }
            });
        }

        public int GetCount()
        {
            return GetQuery().Count();
        }

        /// <summary>
        /// Cancellation is checked only once, before the query runs. Sums Quantity over the items
        /// for this stock item, skipping Text items; e.g. items with 2 and 3.5 give 5.5.
        /// </summary>
        public decimal GetDelayedDocumentItemsQuantity(Guid stockItemGuid, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();

            return Connection.Table<DelayedDocumentItem>()
                .Where(i => i.ItemTemplateId == stockItemGuid && i.ItemTemplateType != (int)StockItemType.Text)
                .Sum(s => s.Quantity);
        }

        /// <summary>
        /// Computes the same sum as GetDelayedDocumentItemsQuantity, grouped per stock item.
        /// Key.Value can be read because the Where drops items whose ItemTemplateId is null.
        /// </summary>
        public Dictionary<Guid, decimal> GetAllDelayedDocumentItemsQuantities(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();

            return Connection.Table<DelayedDocumentItem>()
                .Where(i => i.ItemTemplateId != null && i.ItemTemplateType != (int)StockItemType.Text)
                .GroupBy(i => i.ItemTemplateId)
                .ToDictionary(i => i.Key.Value, i => i.Sum(j => j.Quantity));
        }

        public void UpdateAll(IEnumerable<DelayedDocumentItem> entities)
        {
            Connection.UpdateAll(entities);
        }

        /// <summary>
        /// Returns the table query itself, which runs only when enumerated. It keeps items whose
        /// template id is in the given list and whose type is not Text.
        /// </summary>
        public IEnumerable<DelayedDocumentItem> GetDelayedDocumentItemsWhereStockItemIsDeleted(List<Guid> deletedStockItemsGuids)
        {
            return Connection.Table<DelayedDocumentItem>()
                .Where(i => i.ItemTemplateId != null 
                            && i.ItemTemplateType != (int)StockItemType.Text 
                            && deletedStockItemsGuids.Contains(i.ItemTemplateId.Value));
        }

        /// <summary>
        /// The LEFT JOIN keeps items whose stock item has no row, where si.Id comes back NULL, as
        /// well as items whose stock item has IsDeleted = 1. Items without an ItemTemplateId are
        /// skipped. Ids are aliased as Guid to fill GuidHolder.
        /// </summary>
        public IEnumerable<GuidHolder> GetIdsOfDelayedDocumentItemsReferringToDeletedStockItem(Guid documentId)
        {
            var delayedDocumentItemTableName = nameof(DelayedDocumentItem);
            var stockItemTableName = nameof(StockItem);
            
            var query = $"SELECT ddi.{nameof(DelayedDocumentItem.Id)} AS Guid FROM {nameof(DelayedDocument)} AS dd " +
                                                                                     $"INNER JOIN {delayedDocumentItemTableName} AS ddi ON ddi.{nameof(DelayedDocumentItem.MasterId)} = dd.{nameof(DelayedDocument.Id)} " +
                                                                                     $"LEFT JOIN {stockItemTableName} AS si ON ddi.{nameof(DelayedDocumentItem.ItemTemplateId)} = si.{nameof(StockItem.Id)} " +
                                                                                     $"WHERE dd.{nameof(DelayedDocument.Id)} = '{documentId}' " +
                                                                                     $"AND ddi.{nameof(DelayedDocumentItem.ItemTemplateId)} IS NOT NULL AND (si.{nameof(StockItem.Id)} IS NULL OR si.{nameof(StockItem.IsDeleted)} = 1);";

            return Connection.Query<GuidHolder>(query);
        }

        /// <summary>
        /// Issues one delete per id, all within a single transaction.
        /// </summary>
        public void DeleteDelayedDocumentItems(IEnumerable<GuidHolder> idsOfDelayedDocumentItems)
        {
            DoInTransaction(() =>
            {
                foreach (var idOfDelayedDocumentItem in idsOfDelayedDocumentItems)
                {
                    Connection.Table<DelayedDocumentItem>()
                        .Delete(i => i.Id == idOfDelayedDocumentItem.Guid);
                }
            });
        }
    }
}
