/*
 * Declares deletion of a document by its Guid, with a dialog shown as part of the call, typed by
 * document and item classes.
 */
using ralsaLio.Models.Documents;
using System;
using System.Threading.Tasks;

namespace ralsaLio.Services.DocumentAction.Delete
{
    public interface IDocumentDeletionService<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
    {
        Task DeleteDocumentWithShowDialog(Guid documentId);
    }
}
