/*
 * Provides shared SQLite data access for a document table and its item table, where each item row
 * points to its document through MasterId. Reads build SQL text from the generic type names and a
 * where clause produced by GetFilterWhereCondition, and they load items in a second query keyed by
 * MasterId. Writes that touch both tables run inside DoInTransaction: inserts and updates write
 * the document row first and then its items. Delete and DeleteDocuments work out the item
 * quantities to give back to StockItem before any row is removed, then delete items, subclass rows
 * and documents, and finally write the raised stock quantities. Subclasses supply the abstract
 * queries, the document-type column used in reports and the hooks for their extra related rows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

using Velsara.Common.Extensions;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Models.QueryParams;
using ralsaLio.Models.SimpleDocuments;
using ralsaLio.Models.Documents;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;

using SQLite;

namespace ralsaLio.Repositories.CompanyDatabase.Documents
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class DocumentRepositoryBase<TDocument, TDocumentItem> : CompanyDatabaseRepositoryBase<TDocument>, IDocumentRepository<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
    {
        public abstract IEnumerable<TDocument> GetAllWithItems();

        public abstract IEnumerable<TDocument> GetAllForPhSync();

        public abstract IEnumerable<TDocument> GetAllForMphSync();

        public abstract IEnumerable<TDocument> GetAllWithItemsForPackageExport();

        /// <summary>
        /// Supplies the document list that GetCountsForPackageExport counts, so only the
        /// Id-independent status fields of its rows need to be filled.
        /// </summary>
        protected abstract List<TDocument> GetDocumentsForPackageExportCounts();

        /// <summary>
        /// Called by DeleteDocuments inside its transaction, before the item and document rows of
        /// the same ids are deleted.
        /// </summary>
        protected abstract void DeleteDocumentRelatedEntitiesByDocumentIds(List<Guid> documentIdsToDelete);

        /// <summary>
        /// Must return a SQL expression that fits a select list, because the history report queries
        /// put it there and alias it as DocumentType.
        /// </summary>
        protected abstract string GetDocumentTypeColumnExpression();

        /// <summary>
        /// Counts as not confirmed any status other than the two confirmed-like ones, so both Error
        /// and NotSynchronized documents pass this filter.
        /// </summary>
        public static Func<TDocument, bool> NotConfirmedDocumentsFilter => d =>
                d.PhSyncStatus != SyncStatusEnum.SynchronizedAndConfirmed &&
                d.PhSyncStatus != SyncStatusEnum.SynchronizedWithWarning;

        public static Func<TDocument, bool> NewDocumentsFilter => d =>
                d.PhSyncStatus == SyncStatusEnum.NotSynchronized;

        /// <summary>
        /// The getter builds a new list on each access, so callers cannot change the shared set of
        /// statuses.
        /// </summary>
        private static List<SyncStatusEnum> SynchronizedPhSyncStatuses => new List<SyncStatusEnum>
        {
            SyncStatusEnum.Error,
            SyncStatusEnum.NotSynchronized,
            SyncStatusEnum.Synchronized
        };

        /// <summary>
        /// Produces "PhSyncStatus IN (...)" with the integer values of the three statuses above, as
        /// a bare condition without the WHERE keyword.
        /// </summary>
        protected string PhSyncStatusExportWhereExpression => GetEnumWhereExpression(
            nameof(DocumentBase<TDocumentItem>.PhSyncStatus),
            SynchronizedPhSyncStatuses.Cast<int>(),
            true);

        /// <summary>
        /// The Ph filter accepts the same three statuses as the export where expression, while the
        /// MPh filter below leaves out Synchronized.
        /// </summary>
        public static Func<TDocument, bool> PhSyncStatusPhSynchronizationFilter => d =>
            d.PhSyncStatus.In(SynchronizedPhSyncStatuses);

        public static Func<TDocument, bool> PhSyncStatusMPhSynchronizationFilter => d =>
            d.PhSyncStatus.In(SyncStatusEnum.Error, SyncStatusEnum.NotSynchronized);

        protected DocumentRepositoryBase() { }

        protected DocumentRepositoryBase(DatabaseConnection connection) : base(connection) { }

        /// <summary>
        /// All three numbers come from one in-memory list. For documents that are NotSynchronized,
        /// Error and SynchronizedAndConfirmed, the result is all 3, notSynchronized 1 and
        /// notConfirmed 2, because Error is neither new nor confirmed.
        /// </summary>
        public (int all, int notSynchronized, int notConfirmed) GetCountsForPackageExport()
        {
            var documents = GetDocumentsForPackageExportCounts();

            var all = documents.Count;
            var notSynchronized = documents
                .Where(NewDocumentsFilter)
                .Count();
            var notConfirmed = documents
                .Where(NotConfirmedDocumentsFilter)
                .Count();

            return (all, notSynchronized, notConfirmed);
        }

        /// <summary>
        /// Loads the document row through the base repository and then fills its Items through the
        /// virtual GetRelatedEntities, so subclasses that override that method also load their
        /// extra entities here.
        /// </summary>
        public override TDocument Get(Guid id)
        {
            var document = base.Get(id);

            GetRelatedEntities(id, document);

            return document;
        }

        public List<TDocument> GetFilteredDocumentsWithRelatedEntities(
            DocumentFilterBase documentFilter,
            string addionalWhereCondition)
        {
            var documents = GetFilteredDocuments(documentFilter, addionalWhereCondition);

            // All items for the loaded documents are fetched in one query by quoting each Guid and
            // joining them into an IN list.
            var idsInString = documents.Select(x => x.Id)
                .Select(g => $"'{g}'")
                .JoinStringsWith(",");
            var documentItems = Connection
                .Query<TDocumentItem>($"SELECT * FROM {typeof(TDocumentItem).Name} WHERE MasterId IN ({idsInString})");

            foreach (var document in documents)
            {
                // Each Items list is cleared before filling, so it ends up holding exactly the
                // item rows read from the database for that document.
                document.Items.Clear();
                document.Items.AddRange(documentItems.Where(x => x.MasterId == document.Id));
            }

            return documents;
        }

        /// <summary>
        /// Combines the filter clause with the caller's extra condition. A filter clause " WHERE (A
        /// AND B)" plus "C" gives " WHERE (A AND B) AND C", and with no filter clause it gives "
        /// WHERE C".
        /// </summary>
        public virtual List<TDocument> GetFilteredDocuments(DocumentFilterBase documentFilter, string addionalWhereCondition)
        {
            var filterWhereCondition = GetFilterWhereCondition(documentFilter);

            if (!addionalWhereCondition.IsNullOrWhiteSpace())
            {
                filterWhereCondition = filterWhereCondition.IsNullOrWhiteSpace()
                    ? $" WHERE {addionalWhereCondition}"
                    : $"{filterWhereCondition} AND {addionalWhereCondition}";
            }

            return Connection.Query<TDocument>(
                $"SELECT * FROM {typeof(TDocument).Name} {filterWhereCondition}");
        }

        public bool ExistsAnyFiltered(DocumentFilterBase documentFilter)
        {
            var filterWhereCondition = GetFilterWhereCondition(documentFilter);

            return Exists(filterWhereCondition);
        }

        /// <summary>
        /// Only Id and PhSyncStatus are selected, so status checks over a filtered set avoid
        /// loading whole documents.
        /// </summary>
        public List<DocumentPhSyncStatusHolder> GetDocumentPhSyncStatusesByDocumentFilter(DocumentFilterBase documentFilter)
        {
            var filterWhereCondition = GetFilterWhereCondition(documentFilter);

            return Connection
               .Query<DocumentPhSyncStatusHolder>(
                   $"SELECT Id, PhSyncStatus FROM {typeof(TDocument).Name} {filterWhereCondition}");
        }

        public List<TDocumentItem> GetDocumentItemsByDocumentIds(List<Guid> documentIds)
        {
            var idsInString = documentIds
               .Select(g => $"'{g}'")
               .JoinStringsWith(",");

            return Connection
               .Query<TDocumentItem>(
                   $"SELECT * FROM {typeof(TDocumentItem).Name} WHERE MasterId IN ({idsInString})");
        }

        protected virtual void GetRelatedEntities(Guid id, TDocument document)
        {
            document.Items.Clear();
            document.Items.AddRange(GetDocumentItems(id));
        }

        /// <summary>
        /// Takes a bare condition without the WHERE keyword, such as the text of
        /// PhSyncStatusExportWhereExpression, and returns the number of matching document rows.
        /// </summary>
        protected int GetNotIncludedToSynchronizationDocumentsCount(string whereExpression)
        {
            return Connection.ExecuteScalar<int>(
                $"SELECT COUNT(*) FROM {typeof(TDocument).Name} " +
                $"WHERE {whereExpression};");
        }

        /// <summary>
        /// The document number is passed as a query parameter, and only Id is selected, so the
        /// returned documents carry no other data.
        /// </summary>
        public IEnumerable<TDocument> GetDocumentsWithDocumentNumber(string documentNumber)
        {
            return Connection.Query<TDocument>(
                $"SELECT Id FROM {typeof(TDocument).Name} WHERE {nameof(DocumentBase<TDocumentItem>.DocumentNumber)} = ?;",
                documentNumber);
        }

        /// <summary>
        /// sqlite-net turns the Where expression into SQL, and the query is deferred, so the rows
        /// are read each time the result is enumerated.
        /// </summary>
        public IEnumerable<TDocumentItem> GetDocumentItems(Guid documentId)
        {
            return Connection.Table<TDocumentItem>()
                .Where(i => i.MasterId == documentId);
        }

        public List<Guid> GetDocumentSynchronizedWithWarningIds(int olderThanDays)
        {
            // The cutoff is computed in ticks, so Date is compared as a tick count. For
            // olderThanDays 30 it is the current UTC ticks minus 25,920,000,000,000, and zero or a
            // negative value drops the date limit.
            var whereClausula = $"WHERE {nameof(DocumentBase<TDocumentItem>.PhSyncStatus)} = {(int)SyncStatusEnum.SynchronizedWithWarning}";
            if (olderThanDays > 0)
            {
                var deletingDateLimit = DateTimeOffset.Now.UtcTicks - TimeSpan.FromDays(olderThanDays).Ticks;
                whereClausula += $" AND {nameof(DocumentBase<TDocumentItem>.Date)} < {deletingDateLimit}";
            }

            return Connection.Query<TDocument>(
                    $"SELECT Id FROM {typeof(TDocument).Name} {whereClausula};",
                    new object[] { })
                .Select(i => i.Id)
                .ToList();
        }

        public decimal? GetMinTotalPrice() => GetLimitTotalPrice(false);

        public decimal? GetMaxTotalPrice() => GetLimitTotalPrice(true);

        /// <summary>
        /// SQLite's EXISTS yields 1 or 0, so comparing the scalar to 1 turns it into a bool.
        /// </summary>
        public bool ExistsDocumentWithNullCreatedByColumn()
        {
            return Connection.ExecuteScalar<int>(
                $"SELECT EXISTS(SELECT 1 FROM {typeof(TDocument).Name} WHERE {nameof(DocumentBase<TDocumentItem>.CreatedBy)} IS NULL LIMIT 1);") == 1;
        }

        /// <summary>
        /// The explicit IS NOT NULL keeps documents with no CreatedBy out of the result alongside
        /// those created by the current user.
        /// </summary>
        public IEnumerable<Guid> GetIdsOfDocumentsFromOtherUsers(Guid currentUserGuid)
        {
            return Connection.Query<TDocument>(
                    $"SELECT Id FROM {typeof(TDocument).Name}" +
                    $" WHERE {nameof(DocumentBase<TDocumentItem>.CreatedBy)} != '{currentUserGuid}'" +
                    $" AND {nameof(DocumentBase<TDocumentItem>.CreatedBy)} IS NOT NULL;")
                .Select(i => i.Id);
        }

        /// <summary>
        /// min or max over the column is read as a string and parsed with the invariant culture.
        /// The method returns null when the table is empty, because the aggregate is then NULL, and
        /// also when the text does not parse.
        /// </summary>
        private decimal? GetLimitTotalPrice(bool isMax)
        {
            var limitFunction = isMax ? "max" : "min";
            var stringValue = Connection.ExecuteScalar<string>(
                $"SELECT {limitFunction}({nameof(DocumentBase<TDocumentItem>.TotalPrice)}) FROM {typeof(TDocument).Name};");
            decimal value;
            if (!string.IsNullOrEmpty(stringValue) && decimal.TryParse(stringValue, NumberStyles.Any, CultureInfo.InvariantCulture, out value))
            {

                return value;
            }
            return null;
        }

        /// <summary>
        /// Joins the integer values with commas; for column "PhSyncStatus", values 1 and 2 and
        /// inClausula true the result is "PhSyncStatus IN (1,2)". enumValues must not be empty,
        /// since Aggregate without a seed throws on an empty sequence.
        /// </summary>
        protected string GetEnumWhereExpression(string columnName, IEnumerable<int> enumValues, bool inClausula)
        {
            var inClausulaString = inClausula ? "IN" : "NOT IN";

            return columnName + " " + inClausulaString 
                + " (" + enumValues.Select(i => i.ToString()).Aggregate((a, b) => a + "," + b) + ")";
        }

        /// <summary>
        /// The Id column is the primary key, so inserting the same document id twice makes the
        /// insert throw and aborts the enclosing transaction.
        /// </summary>
        protected void CreateTempTableWithDocumentIds(string tableName)
        {
            Connection.Execute($"CREATE TEMP TABLE {tableName} ({nameof(DocumentBase<TDocumentItem>.Id)} varchar(36) PRIMARY KEY NOT NULL);");
        }

        public TDocument InsertDocumentWithRelatedEntities(TDocument document)
            => InsertDocumentWithRelatedEntities(document, true);

        /// <summary>
        /// The document and its items are written in one transaction, and the items take their
        /// MasterId from the row that Insert returns. Passing false skips the reload and returns
        /// the caller's own instance.
        /// </summary>
        public TDocument InsertDocumentWithRelatedEntities(TDocument document, bool loadInsertedDocumentFromDb)
        {
            DoInTransaction(() =>
            {
                var classicDocument = Insert(document);
                InsertRelatedEntities(document, classicDocument);
            });

            if (!loadInsertedDocumentFromDb)
            {
                return document;
            }
            return Get(document.Id);
        }

        /// <summary>
        /// Refuses a document whose number already exists. Single quotes are doubled so the number
        /// stays one SQL literal, and SQLite's LIKE matches ASCII letters case-insensitively, so
        /// "ab1" and "AB1" count as the same number.
        /// </summary>
        public override TDocument Insert(TDocument entity)
        {
            if (Exists($"WHERE {nameof(DocumentBase<TDocumentItem>.DocumentNumber)} LIKE '{entity.DocumentNumber?.Replace("'", "''")}'"))
            {
                throw new UniqueDocumentNumberException();
            }
            return base.Insert(entity);
        }

        /// <summary>
        /// Each item is inserted as a new row linked to the inserted document, and the caller's
        /// item objects get their MasterId set as a side effect.
        /// </summary>
        protected virtual void InsertRelatedEntities(TDocument document, TDocument insertedDocument)
        {
            foreach (var documentItem in document.Items)
            {
                documentItem.MasterId = insertedDocument.Id;
                Connection.Insert(documentItem);
            }
        }

        public TDocument UpdateDocumentWithRelatedEntities(TDocument document)
            => UpdateDocumentWithRelatedEntities(document, true);

        /// <summary>
        /// Updates the document row and replaces its items in one transaction, then by default
        /// reloads the document so Items reflects the stored rows.
        /// </summary>
        public TDocument UpdateDocumentWithRelatedEntities(TDocument document, bool loadUpdatedDocumentFromDb)
        {
            DoInTransaction(() =>
            {
                Update(document);
                UpdateRelatedEntities(document);
            });


            if (!loadUpdatedDocumentFromDb)
            {
                return document;
            }
            return Get(document.Id);
        }

        /// <summary>
        /// Replaces rather than merges: every stored item of the document is deleted and the
        /// current Items are inserted again, so an item removed from the list disappears from the
        /// table.
        /// </summary>
        protected virtual void UpdateRelatedEntities(TDocument document)
        {
            Connection.Execute($"DELETE FROM {typeof(TDocumentItem).Name} WHERE {nameof(DocumentItemBase.MasterId)}='{document.Id}'");

            foreach (var documentItem in document.Items)
            {
                documentItem.MasterId = document.Id;
                Connection.Insert(documentItem);
            }
        }

        /// <summary>
        /// The reload runs inside the same transaction as the update, and the lambda's return value
        /// becomes the method's result.
        /// </summary>
        public TDocument UpdateDocument(TDocument document)
        {
            return DoInTransaction(() =>
            {
                Update(document);

                return Get(document.Id);
            });
        }

        /// <summary>
        /// Updates every document inside one enclosing transaction, so a failure leaves none of
        /// them changed.
        /// </summary>
        public void UpdateAll(IEnumerable<TDocument> documents)
        {
            DoInTransaction(() => Connection.UpdateAll(documents));
        }

        private string GetSelectExpression()
        {
            return "SELECT " + GetColumnsForSelectExpression().JoinStringsWith(",");
        }

        /// <summary>
        /// Virtual so subclasses can yield more columns, which map by name onto properties of the
        /// grid row type in GetGridRows.
        /// </summary>
        protected virtual IEnumerable<string> GetColumnsForSelectExpression()
        {
            yield return nameof(DocumentBase<TDocumentItem>.Id);
            yield return nameof(DocumentBase<TDocumentItem>.Date);
            yield return nameof(DocumentBase<TDocumentItem>.DocumentNumber);
            yield return nameof(DocumentBase<TDocumentItem>.CompanyName);
            yield return nameof(DocumentBase<TDocumentItem>.Name);
            yield return nameof(DocumentBase<TDocumentItem>.TotalPrice);
            yield return nameof(DocumentBase<TDocumentItem>.CompanyName);
            yield return nameof(DocumentBase<TDocumentItem>.Name);
            yield return nameof(DocumentBase<TDocumentItem>.PhSyncStatus);
        }

        protected string GetFromExpression()
        {
            return " FROM " + typeof(TDocument).Name;
        }

        /// <summary>
        /// Newest documents come first, and documents sharing a date are ordered by number
        /// descending, which gives paging a fixed order.
        /// </summary>
        protected string GetOrderByExpression()
        {
            return " ORDER BY Date DESC"
                + ", DocumentNumber DESC";
        }

        /// <summary>
        /// The where clause starts with a space or is empty, so the pieces join directly: select,
        /// from, optional where, order by, then the paging text from the query parameters.
        /// </summary>
        public IEnumerable<TDocumentGridRow> GetGridRows<TDocumentGridRow>(DocumentFilterQueryParams queryParams)
            where TDocumentGridRow : DocumentGridRowBase, new()
        {
            var whereCondition = GetFilterWhereCondition(queryParams.DocumentFilter);

            var selectExpression = GetSelectExpression();
            var fromExpression = GetFromExpression();
            var orderByExpression = GetOrderByExpression();

            return Connection.Query<TDocumentGridRow>(
                 selectExpression + fromExpression + whereCondition + orderByExpression + queryParams.TakeSkipToSqlite());
        }
        
        public override void Delete(Guid id)
        {
            // Sums the sold quantity per stock item across this document's lines, skipping lines
            // without an item template and text lines. Several lines of the same template are
            // summed into one entry, so two lines of 2 and 3 pieces return 5 to stock.
            var quantities = Connection.Table<TDocumentItem>()
                .Where(i => i.MasterId == id
                    && i.ItemTemplateId != default(Guid?)
                    && i.ItemTemplateType != (int)StockItemType.Text)
                .GroupBy(i => i.ItemTemplateId)
                .ToDictionary(i => i.Key.Value, i => i.Sum(j => j.Quantity));

            // Loads the full stock rows for the affected templates so that whole objects can be
            // written back with UpdateAll.
            var stockItems = Connection
                .Query<StockItem>($"SELECT * FROM StockItem WHERE Id IN ({string.Join(",", quantities.Keys.Select(i => $"'{i}'"))})")
                .ToList();
            // Quantities are raised only in memory here; nothing is written until the transaction
            // below has deleted the document.
            stockItems = stockItems.Select(i =>
            {
                i.Quantity += quantities[i.Id];

                return i;
            }).ToList();

            // Items go first, then the subclass hook, then the document row, and the stock rows
            // are written last. Passing false to UpdateAll stops it from opening its own
            // transaction inside the enclosing one.
            DoInTransaction(() =>
            {
                var deleteDocumentEntitiesSql = $"DELETE FROM {typeof(TDocumentItem).Name} WHERE {nameof(DocumentItemBase.MasterId)} LIKE '{id}'";
                Connection.Execute(deleteDocumentEntitiesSql);

                SingleDocumentAdditionalEntitiesDeletion(id);

                base.Delete(id);

                Connection.UpdateAll(stockItems, false);
            });
        }

        /// <summary>
        /// Uses temp tables to move the document ids and summed quantities into SQL, then deletes
        /// everything and raises stock quantities in one transaction.
        /// </summary>
        public void DeleteDocuments(List<Guid> documentIds)
        {
            DoInTransaction(() =>
            {
                // Drops both temp tables before creating them, so a table left over from an
                // earlier failed run does not make CREATE fail.
                Connection.DropTableIfExists("DeletingDocumentTemp");
                Connection.DropTableIfExists("QuantityTemp");

                CreateTempTableWithDocumentIds("DeletingDocumentTemp");
                foreach (var documentId in documentIds)
                {
                    Connection
                        .Execute($"INSERT INTO DeletingDocumentTemp ({nameof(DocumentBase<TDocumentItem>.Id)}) VALUES ('{documentId}');");
                }

                // Reads the items of the documents being deleted by joining them with the id
                // table. This has to happen before the items are deleted further down, and it sums
                // quantities per template just as Delete does.
                var quantities = Connection
                    .Query<TDocumentItem>("SELECT di.Id, di.ItemTemplateId, di.ItemTemplateType, di.Quantity FROM DeletingDocumentTemp AS d" +
                        $" INNER JOIN {typeof(TDocumentItem).Name} AS di ON di.MasterId = d.Id;")
                    .Where(i => i.ItemTemplateId.HasValue
                        && i.ItemTemplateType != (int)StockItemType.Text)
                    .GroupBy(i => i.ItemTemplateId)
                    .ToDictionary(i => i.Key.Value, i => i.Sum(j => j.Quantity));
                // Quantities are written with the invariant "G" format, so a value such as 2.5
                // keeps a dot as its decimal separator in the SQL text.
                Connection.Execute("CREATE TEMP TABLE QuantityTemp (Id varchar(36) PRIMARY KEY NOT NULL, Quantity float);");
                foreach (var quantity in quantities)
                {
                    Connection
                        .Execute("INSERT INTO QuantityTemp (Id," +
                            $" Quantity) VALUES ('{quantity.Key}', {quantity.Value.ToString("G", CultureInfo.InvariantCulture)});");
                }

                // Only Id and the new total are selected. If a stock item holds 10 and the deleted
                // lines sold 2 and 3, the row comes back with Quantity 15.
                var stockItems = Connection
                    .Query<StockItem>("SELECT si.Id, (si.Quantity + q.Quantity) AS Quantity FROM QuantityTemp AS q INNER JOIN StockItem AS si ON q.Id = si.Id;");

                // Subclass rows are removed first, then the items by MasterId, then the documents
                // by Id.
                DeleteDocumentRelatedEntitiesByDocumentIds(documentIds);

                DeleteEntities(documentIds, typeof(TDocumentItem).Name, nameof(DocumentItemBase.MasterId));

                DeleteEntities(documentIds, typeof(TDocument).Name, nameof(DocumentBase<TDocumentItem>.Id));
                
                // Each stock row receives its new total with an UPDATE keyed by Id.
                stockItems.ForEach(i =>
                {
                    Connection.Execute("UPDATE StockItem"
                        + $" SET Quantity = {i.Quantity.ToString("G", CultureInfo.InvariantCulture)}"
                        + $" WHERE Id LIKE '{i.Id}';");
                });

                Connection.DropTable("DeletingDocumentTemp");
                Connection.DropTable("QuantityTemp");
            });
        }

        /// <summary>
        /// Called by Delete inside its transaction after the items are deleted and before the
        /// document row; the base version removes nothing extra.
        /// </summary>
        protected virtual void SingleDocumentAdditionalEntitiesDeletion(Guid documentId)
        {

        }

        /// <summary>
        /// Called by DeleteSynchronized with the name of the temp table holding the ids of the
        /// documents being deleted; the base version removes nothing extra.
        /// </summary>
        protected virtual void MultipleDocumentAdditionalEntitiesDeletion(string tempDocumentTable)
        {

        }

        /// <summary>
        /// Deletes SynchronizedAndConfirmed documents, with the same tick cutoff rule as
        /// GetDocumentSynchronizedWithWarningIds, and returns how many document rows were deleted.
        /// </summary>
        public int DeleteSynchronized(int olderThanDays)
        {
            var deletedDocumentsCount = 0;
            var deleteWhere = $"WHERE {nameof(DocumentBase<TDocumentItem>.PhSyncStatus)} = {(int)SyncStatusEnum.SynchronizedAndConfirmed}";
            if (olderThanDays > 0)
            {
                var deletingDateLimit = DateTimeOffset.Now.UtcTicks - TimeSpan.FromDays(olderThanDays).Ticks;
                deleteWhere += $" AND {nameof(DocumentBase<TDocumentItem>.Date)} < {deletingDateLimit}";
            }

            DoInTransaction(() =>
            {
                Connection.DropTableIfExists("DeletingDocumentTemp");

                CreateTempTableWithDocumentIds("DeletingDocumentTemp");
                // The ids are captured before any row is removed, because the item delete and the
                // subclass hook need them after the documents may already be gone.
                Connection.Execute($"INSERT INTO DeletingDocumentTemp SELECT Id FROM {typeof(TDocument).Name} {deleteWhere};");

                // Delete related entities to documents that will be deleted
                Connection.Execute($"DELETE FROM {typeof(TDocumentItem).Name} WHERE {nameof(DocumentItemBase.MasterId)} IN (SELECT Id FROM DeletingDocumentTemp);");

                MultipleDocumentAdditionalEntitiesDeletion("DeletingDocumentTemp");

                // Delete documents
                var deleteSql = $"DELETE FROM {typeof(TDocument).Name} {deleteWhere};";
                // The document delete reuses the same where clause, and Execute returns the
                // affected row count, which becomes the result.
                deletedDocumentsCount = Connection.Execute(deleteSql);
                Connection.DropTable("DeletingDocumentTemp");
            });

            return deletedDocumentsCount;
        }

        public virtual void DeleteWithCheck(Guid id, bool checkCanDelete)
        {
            Delete(id);
        }

        protected string GetFilterWhereCondition(DocumentFilterBase documentFilter)
        {
            return GetFilterWhereCondition(documentFilter, null);
        }

        /// <summary>
        /// Prefixes the alias only to subconditions that accept it and joins them with AND inside "
        /// WHERE (...)". With alias "d", "Date &gt; 1" (aliasable) and "X" (not aliasable) give "
        /// WHERE (d.Date &gt; 1 AND X)". A null filter or one with no subconditions gives an empty
        /// string.
        /// </summary>
        protected string GetFilterWhereCondition(DocumentFilterBase documentFilter, string tableAlias)
        {
            var whereCondition = string.Empty;
            if (documentFilter != null)
            {
                tableAlias = tableAlias ?? string.Empty;
                if (tableAlias != string.Empty)
                {
                    tableAlias += ".";
                }
                whereCondition = documentFilter
                    .GetFilterWhereSubconditions<TDocument>()
                    .Select(subcondition => (subcondition.CanBeTableAliasApllied ? tableAlias : string.Empty) + (subcondition?.ToString()))
                    .JoinStringsWith(" AND ");
            }

            if (!string.IsNullOrEmpty(whereCondition))
            {
                whereCondition = " WHERE (" + whereCondition + ")";
            }
            return whereCondition;
        }

        /// <summary>
        /// With alias "d" this returns "d.Id AS DocumentId,d.Date AS Date,". The trailing comma
        /// means callers must append at least one more column.
        /// </summary>
        protected string GetReportGridRowEntityBaseSelectColumnsExpression(string tableAlias)
        {
            tableAlias = string.IsNullOrEmpty(tableAlias) ? string.Empty : tableAlias + ".";

            return tableAlias + "Id AS " + nameof(DocumentReportGridRowEntity.DocumentId) + ","
                + tableAlias + nameof(DocumentReportGridRowEntity.Date) + " AS " + nameof(DocumentReportGridRowEntity.Date) + ",";
        }

        /// <summary>
        /// Builds a flat report row for each document, with the type column coming from the
        /// subclass expression.
        /// </summary>
        public List<DocumentReportGridRowEntity> GetHistoryDocuments(DocumentFilterBase documentFilter)
        {
            var whereCondition = GetFilterWhereCondition(documentFilter);
            var sql = "SELECT " + GetReportGridRowEntityBaseSelectColumnsExpression(null)
                + $"{nameof(DocumentReportGridRowEntity.DocumentNumber)},"
                + $"{nameof(DocumentReportGridRowEntity.CompanyName)},"
                + $"{nameof(DocumentReportGridRowEntity.Name)}," + 
                GetDocumentTypeColumnExpression() + 
                $" AS {nameof(DocumentReportGridRowEntity.DocumentType)}," +
                $"{nameof(DocumentReportGridRowEntity.TotalPrice)} FROM {typeof(TDocument).Name} {whereCondition};";
            return Connection.Query<DocumentReportGridRowEntity>(sql);
        }

        /// <summary>
        /// Joins the items to their documents under the aliases di and d, and filters with the
        /// alias d so that the document filter applies to document columns.
        /// </summary>
        public List<ItemReportGridRowEntity> GetHistoryDocumentItems(DocumentFilterBase documentFilter)
        {
            var whereCondition = GetFilterWhereCondition(documentFilter, "d");
            var sql = "SELECT " + GetReportGridRowEntityBaseSelectColumnsExpression("d")
                + $"di.{nameof(ItemReportGridRowEntity.Price)} AS {nameof(ItemReportGridRowEntity.Price)} ,"
                + $"di.{nameof(ItemReportGridRowEntity.ItemTemplateId)} AS {nameof(ItemReportGridRowEntity.ItemTemplateId)} ,"
                + $"di.{nameof(ItemReportGridRowEntity.Quantity)} AS {nameof(ItemReportGridRowEntity.Quantity)} ,"
                + $"di.{nameof(ItemReportGridRowEntity.Text)} AS {nameof(ItemReportGridRowEntity.Text)} ,"
                + $"di.{nameof(ItemReportGridRowEntity.Vat)} AS {nameof(ItemReportGridRowEntity.Vat)} ,"
                + $"di.{nameof(ItemReportGridRowEntity.UnitOfMeasurement)} AS {nameof(ItemReportGridRowEntity.UnitOfMeasurement)} "
                + $"FROM {typeof(TDocumentItem).Name} di INNER JOIN {typeof(TDocument).Name} d ON di.MasterId = d.Id {whereCondition};";
            return Connection.Query<ItemReportGridRowEntity>(sql);
        }

        /// <summary>
        /// Selects the price and VAT breakdown columns of each filtered document along with the
        /// common Id, Date and document type columns.
        /// </summary>
        public List<VatReportGridRowEntity> GetHistoryVatDocuments(DocumentFilterBase documentFilter)
        {
            var whereCondition = GetFilterWhereCondition(documentFilter);
            var sql = "SELECT " + GetReportGridRowEntityBaseSelectColumnsExpression(null)
                + $"PriceHigh,PriceLow,PriceThird,Price,RoundingAmount,PriceHighVat,PriceLowVat,PriceThirdVat," +
                GetDocumentTypeColumnExpression() + $" AS {nameof(DocumentReportGridRowEntity.DocumentType)} " +
                $"FROM {typeof(TDocument).Name} {whereCondition};";
            return Connection.Query<VatReportGridRowEntity>(sql);
        }

        /// <summary>
        /// COUNT over the column and COUNT DISTINCT both skip NULLs, so their difference is the
        /// number of surplus rows; numbers A, A, A and B give 4 minus 2, which is 2.
        /// </summary>
        public void ThrowIfExistsDuplicitDocumentNumber()
        {
            var countTotal = Connection
                .ExecuteScalar<int>($"SELECT COUNT({nameof(DocumentBase<TDocumentItem>.DocumentNumber)}) FROM {typeof(TDocument).Name};");
            var countDistinct = Connection
                .ExecuteScalar<int>($"SELECT COUNT(DISTINCT {nameof(DocumentBase<TDocumentItem>.DocumentNumber)}) FROM {typeof(TDocument).Name};");
            var duplicitCount = countTotal - countDistinct;
            if (duplicitCount > 0)
            {
                throw new Exception($"Table {typeof(TDocument).Name} contains {duplicitCount} duplicit document numbers. " +
                    $"CustomerId: {CompanyCacheProvider.ActiveCompany.CustomerId}");
            }
        }

        /// <summary>
        /// Because the predicate is a Func and not an expression, Count runs it in memory over the
        /// rows that GetQuery yields.
        /// </summary>
        public int GetCount(Func<TDocument, bool> documentPredicate)
        {
            return GetQuery().Count(documentPredicate);
        }
    }
}
