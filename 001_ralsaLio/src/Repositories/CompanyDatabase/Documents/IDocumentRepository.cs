/*
 * Repository contract for one document type and its item type: reads, inserts and updates with or
 * without related entities, filtered and history queries for reports, grid rows, deletion of
 * synchronized documents by age, sync lookups, price bounds and transaction wrapping.
 */
using ralsaLio.Models.Documents;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models;
using System;
using System.Collections.Generic;
using ralsaLio.Models.QueryParams;
using ralsaLio.Models.SimpleDocuments;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Models.GridRows;

namespace ralsaLio.Repositories.CompanyDatabase.Documents
{
    /// <summary>
    /// TDocumentItem needs a public parameterless constructor, so implementations can create items
    /// with new().
    /// </summary>
    public interface IDocumentRepository<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        TDocument UpdateDocument(TDocument document);
        /// <summary>
        /// The row type is chosen per call and also needs new(), separate from the repository's own
        /// generic parameters.
        /// </summary>
        IEnumerable<TDocumentGridRow> GetGridRows<TDocumentGridRow>(DocumentFilterQueryParams queryParams) where TDocumentGridRow : DocumentGridRowBase, new();
        TDocument Get(Guid id);
        void Delete(Guid documentId);
        TDocument InsertDocumentWithRelatedEntities(TDocument document);
        IEnumerable<TDocument> GetDocumentsWithDocumentNumber(string documentNumber);
        void DeleteDocuments(List<Guid> lists);
        int DeleteSynchronized(int olderThanDays);
        List<Guid> GetDocumentSynchronizedWithWarningIds(int olderThanDays);
        /// <summary>
        /// Overloaded with the single-argument form below; InsertDocumentWithRelatedEntities has
        /// the same pair, one taking an extra bool.
        /// </summary>
        TDocument UpdateDocumentWithRelatedEntities(TDocument document, bool v);
        void DoInTransaction(Action p);
        IEnumerable<Guid> GetIdsOfDocumentsFromOtherUsers(Guid guid);
        void DeleteWithCheck(Guid deletedEntityId, bool checkCanDelete);
        bool Exists(Guid deletedEntityId);
        TDocument UpdateDocumentWithRelatedEntities(TDocument serverDocument);
        IEnumerable<TDocument> GetAllForMphSync();
        TDocument InsertDocumentWithRelatedEntities(TDocument serverDocument, bool v);
        bool ExistsDocumentWithNullCreatedByColumn();
        IEnumerable<TDocumentItem> GetDocumentItems(Guid id);
        void UpdateAll(IEnumerable<TDocument> documentsToUpdate);
        /// <summary>
        /// Nullable, so callers must handle a missing value.
        /// </summary>
        decimal? GetMaxTotalPrice();
        decimal? GetMinTotalPrice();
        List<TDocumentItem> GetDocumentItemsByDocumentIds(List<Guid> documentIds);
        List<DocumentPhSyncStatusHolder> GetDocumentPhSyncStatusesByDocumentFilter(DocumentFilterBase documentFilter);
        bool ExistsAnyFiltered(DocumentFilterBase documentFilter);
        /// <summary>
        /// The extra where-condition is a raw string passed alongside the typed filter.
        /// </summary>
        List<TDocument> GetFilteredDocuments(DocumentFilterBase documentFilter, string addionalWhereCondition);
        List<TDocument> GetFilteredDocumentsWithRelatedEntities(DocumentFilterBase documentFilter, string addionalWhereCondition);
        List<DocumentReportGridRowEntity> GetHistoryDocuments(DocumentFilterBase documentFilter);
        List<ItemReportGridRowEntity> GetHistoryDocumentItems(DocumentFilterBase documentFilter);
        List<VatReportGridRowEntity> GetHistoryVatDocuments(DocumentFilterBase documentFilter);
        void ThrowIfExistsDuplicitDocumentNumber();
        /// <summary>
        /// The predicate is a compiled delegate, not an expression tree, so filtering works by
        /// invoking it per document.
        /// </summary>
        int GetCount(Func<TDocument, bool> documentPredicate);
    }
}
