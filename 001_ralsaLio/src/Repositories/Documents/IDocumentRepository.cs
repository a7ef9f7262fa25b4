using ralsaLio.Models.Documents;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Models.QueryParams;
using ralsaLio.Models.SimpleDocuments;
using System;
using System.Collections.Generic;

namespace ralsaLio.Repositories.Documents
{
    /// <summary>
    /// Repository for one document type together with its item type.
    /// </summary>
    public interface IDocumentRepository<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        /// <summary>
        /// Provides saving of all <typeparamref name="TDocument"/> properties EXCEPT lists (<see cref="DocumentBase{TDocumentItem}.PaymentData"/>, <see cref="DocumentBase{TDocumentItem}.DocumentItems"/> etc.).
        /// </summary>
        TDocument UpdateDocument(TDocument document);

        /// <summary>
        /// Grid rows are built as the requested row type from the filter parameters.
        /// </summary>
        IEnumerable<TDocumentGridRow> GetGridRows<TDocumentGridRow>(DocumentFilterQueryParams queryParams)
            where TDocumentGridRow : DocumentGridRowBase, new();

        /// <summary>
        /// Gets the Document with <see cref="DocumentBase{TDocumentItem}.DocumentItems"/> and <see cref="DocumentBase{TDocumentItem}.PaymentData"/>.
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Document with <see cref="DocumentBase{TDocumentItem}.DocumentItems"/> and <see cref="DocumentBase{TDocumentItem}.PaymentData"/>.</returns>
        TDocument Get(Guid id);

        void Delete(Guid documentId);

        /// <summary>
        /// Provides insert (create) of <see cref="TDocument"/> with related collections (<see cref="DocumentBase{TDocumentItem}.PaymentData"/>, <see cref="DocumentBase{TDocumentItem}.DocumentItems"/>).
        /// </summary>
        /// <param name="document"></param>
        /// <returns>Document with Id</returns>
        TDocument InsertDocumentWithRelatedEntities(TDocument document);

        /// <summary>
        /// Gets the documents with specified <see cref="created issue number"/>.
        /// </summary>
        IEnumerable<TDocument> GetDocumentsWithDocumentNumber(string documentNumber);

        /// <summary>
        /// Deletes every document whose id is in the list.
        /// </summary>
        void DeleteDocuments(List<Guid> lists);

        /// <summary>
        /// Returns the number of synchronized documents deleted that are older than the given
        /// number of days.
        /// </summary>
        int DeleteSynchronized(int olderThanDays);

        /// <summary>
        /// Gets Ids of <seealso cref="TDocument"/> <seealso cref="TDocument.PhSyncDocumentWarning"/> esists and inserted date is older than <paramref name="olderThanDays"/>.
        /// </summary>
        List<Guid> GetDocumentSynchronizedWithWarningIds(int olderThanDays);


        /// <summary>
        /// Provides save of all <typeparamref name="TDocument"/> properties and related collections (<see cref="DocumentBase{TDocumentItem}.PaymentData"/>, <see cref="DocumentBase{TDocumentItem}.DocumentItems"/>).
        /// </summary>
        TDocument UpdateDocumentWithRelatedEntities(TDocument document, bool v);

        /// <summary>
        /// Provides saving of all <typeparamref name="TDocument"/> properties and relates, without deleting of old ones entities (<see cref="DocumentBase{TDocumentItem}.PaymentData"/>, <see cref="DocumentBase{TDocumentItem}.DocumentItems"/>).
        /// </summary>
        TDocument UpdateDocumentWithRelatedEntities(TDocument serverDocument);

        /// <summary>
        /// Runs the action in one transaction, so a multi-step change either commits fully or not
        /// at all.
        /// </summary>
        void DoInTransaction(Action p);

        /// <summary>
        /// Returns ids of documents that belong to users other than the given one.
        /// </summary>
        IEnumerable<Guid> GetIdsOfDocumentsFromOtherUsers(Guid guid);

        /// <summary>
        /// The flag chooses whether a can-delete check runs before deletion.
        /// </summary>
        void DeleteWithCheck(Guid deletedEntityId, bool checkCanDelete);

        /// <summary>
        /// The check whether the entity exists.
        /// </summary>
        bool Exists(Guid deletedEntityId);

        IEnumerable<TDocument> GetAllForMphSync();

        TDocument InsertDocumentWithRelatedEntities(TDocument serverDocument, bool v);

        /// <summary>
        /// Reports whether any document still has no CreatedBy value.
        /// </summary>
        bool ExistsDocumentWithNullCreatedByColumn();

        IEnumerable<TDocumentItem> GetDocumentItems(Guid id);

        void UpdateAll(IEnumerable<TDocument> documentsToUpdate);

        /// <summary>
        /// Nullable result; null presumably when there are no documents.
        /// </summary>
        decimal? GetMaxTotalPrice();

        decimal? GetMinTotalPrice();

        List<TDocumentItem> GetDocumentItemsByDocumentIds(List<Guid> documentIds);

        List<DocumentPhSyncStatusHolder> GetDocumentPhSyncStatusesByDocumentFilter(DocumentFilterBase documentFilter);

        bool ExistsAnyFiltered(DocumentFilterBase documentFilter);

        List<TDocument> GetFilteredDocuments(DocumentFilterBase documentFilter, string addionalWhereCondition);

        List<TDocument> GetFilteredDocumentsWithRelatedEntities(DocumentFilterBase documentFilter, string addionalWhereCondition);

        List<DocumentReportGridRowEntity> GetHistoryDocuments(DocumentFilterBase documentFilter);

        List<ItemReportGridRowEntity> GetHistoryDocumentItems(DocumentFilterBase documentFilter);

        List<VatReportGridRowEntity> GetHistoryVatDocuments(DocumentFilterBase documentFilter);
    }
}
