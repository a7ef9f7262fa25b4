using ralsaLio.Models.Documents;

namespace ralsaLio.Utils
{
    /// <summary>
    /// Outcome of saving a document. A result made without a document and without an error
    /// message is a silent stop: not successful, and no error is shown.
    /// </summary>
    public class SaveDocumentResult<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        public TDocument SavedDocument { get; }

        public string ErrorMessage { get; set; }

        public bool Success => SavedDocument != null && string.IsNullOrEmpty(ErrorMessage);

        public bool ShowError => !string.IsNullOrEmpty(ErrorMessage);

        public SaveDocumentResult()
        {
        }

        public SaveDocumentResult(TDocument savedDocument)
        {
            SavedDocument = savedDocument;
        }
    }
}
