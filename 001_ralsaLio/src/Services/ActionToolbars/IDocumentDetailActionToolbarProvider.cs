/*
 * Extends the toolbar provider with a setter for the document a detail page shows, typed by
 * document and item classes.
 */
using ralsaLio.Models.Documents;

namespace ralsaLio.Services.ActionToolbars
{
    public interface IDocumentDetailActionToolbarProvider<in TDocument, TDocumentItem> 
        : IActionToolbarProvider
        where TDocument : DocumentBase<TDocumentItem>, new()
        where TDocumentItem : DocumentItemBase, new()
    {
        void SetDocument(TDocument document);
    }
}
