/*
 * Persistence contract for one document type and its item type: checks before creating or
 * deleting, inserts and deletes that also involve a numerical series, updates, bulk removal of
 * synchronized documents older than a number of days, filtered queries, stock quantity maps and
 * transactional wrappers.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ralsaLio.Models.Documents;
using ralsaLio.Models;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.SimpleDocuments;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Utils;

namespace ralsaLio.Services.Documents
{
    public interface IDocumentService<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
    {
        Task<bool> CanCreateDocumentAsync(IEnumerable<ITemplatedItem> documentItems);

        bool CanDeleteDocumentFromAppProperties(TDocument document);

        bool CanDeleteDocumentFromHistory(Guid documentGuid);

        void DeleteDocument(Guid documentGuid);

        /// <summary>
        /// The series type must be an EntityBase with a parameterless constructor that implements
        /// IPhSync and INumericalSeries; the insert methods below carry the same constraints, and
        /// each has a synchronous and an asynchronous form.
        /// </summary>
        DeleteDocumentResult<TDocument, TDocumentItem> DeleteDocumentAndDecreaseNumericalSeries<TNumericalSeries>(TDocument document)
            where TNumericalSeries : EntityBase, IPhSync, INumericalSeries, new();

        Task<DeleteDocumentResult<TDocument, TDocumentItem>> DeleteDocumentAndDecreaseNumericalSeriesAsync<TNumericalSeries>(
            TDocument document)
            where TNumericalSeries : EntityBase, IPhSync, INumericalSeries, new();

        Task DeleteDocumentsAsync(List<Guid> documentIds);

        /// <summary>
        /// Both this and the next method take an age in days as the cutoff; this one returns an
        /// integer, the next a list of document Guids.
        /// </summary>
        Task<int> DeleteSynchronizedDocumentsAsync(int olderThanDays);

        Task<List<Guid>> GetDocumentsSynchronizedWithWarningAsync(int olderThanDays);

        InsertDocumentResult<TDocument, TDocumentItem> InsertDocument<TNumericalSeries>(TDocument document)
            where TNumericalSeries : EntityBase, IPhSync, INumericalSeries, new();

        Task<InsertDocumentResult<TDocument, TDocumentItem>> InsertDocumentAsync<TNumericalSeries>(
            TDocument document)
            where TNumericalSeries : EntityBase, IPhSync, INumericalSeries, new();

        /// <summary>
        /// The synchronous form takes an Action, while DoInTransactionAsync takes a Func returning
        /// Task so the work inside the transaction can be awaited.
        /// </summary>
        void DoInTransaction(Action action);

        Task<SaveDocumentResult<TDocument, TDocumentItem>> UpdateDocumentAsync(TDocument document);

        Task<List<DocumentPhSyncStatusHolder>> GetDocumentPhSyncStatusesByDocumentFilter(
            DocumentFilterBase documentFilter);

        /// <summary>
        /// additionalWhereCondition is an optional string, null by default, passed alongside the
        /// filter; the next method has the same optional parameter.
        /// </summary>
        Task<List<TDocument>> GetFilteredDocuments(
            DocumentFilterBase documentFilter,
            string additionalWhereCondition = null);

        Task<List<TDocument>> GetFilteredDocumentsWithRelatedEntities(DocumentFilterBase documentFilter,
            string additionalWhereCondition = null);

        /// <summary>
        /// This and GetOldStockItemQuantity both return decimal quantities keyed by stock item
        /// Guid, one for the document's new state and one for its old state.
        /// </summary>
        Dictionary<Guid, decimal> GetNewStockItemQuantity(TDocument document);

        Dictionary<Guid, decimal> GetOldStockItemQuantity(TDocument document);

        Task DoInTransactionAsync(Func<Task> action);
    }
}
