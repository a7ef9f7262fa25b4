/*
 * Combines the document import and export managers for one document type. It adds per-document
 * online operations: inserting, updating and deleting a document on the server, exporting it with
 * or without an update, merging it with the server version, and updating its EET information
 * there. The constraints tie each document type to its item type, and both need a parameterless
 * constructor.
 */
using ralsaLio.Models.Documents;
using ralsaLio.Utils;
using System.Threading.Tasks;

namespace ralsaLio.Api.Services.DocumentManagers
{
    public interface IDocumentMphSyncManager<TDocument, TDocumentItem> :
        IDocumentMphImportManager, IDocumentMphExportManager
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
    {
        Task<TDocument> ActualizeDocumentEetInformationOnServer(TDocument document);
        Task<TDocument> CheckAndMergeDocumentWithServerVersion(TDocument document, bool loadItems = false);
        Task<TDocument> ProcessDocumentExportAndUpdateAsync(TDocument document);
        Task<TDocument> ProcessDocumentExportAsync(TDocument document);
        Task<InsertDocumentResult<TDocument, TDocumentItem>> InsertDocumentMphOnlineAsync(TDocument document);
        Task<DeleteDocumentResult<TDocument, TDocumentItem>> DeleteDocumentMphOnlineAsync(TDocument document);
        Task<SaveDocumentResult<TDocument, TDocumentItem>> UpdateDocumentMphOnlineAsync(TDocument document);
    }
}
