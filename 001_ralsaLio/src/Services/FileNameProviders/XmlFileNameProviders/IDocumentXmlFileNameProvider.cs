/*
 * Supplies XML export file names for a single document and for several documents, typed by
 * document and item classes.
 */
using ralsaLio.Models.Documents;

namespace ralsaLio.Services.FileNameProviders.XmlFileNameProviders
{
    public interface IDocumentXmlFileNameProvider<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        string GetDocumentExportXmlFileName();

        string GetDocumentsExportXmlFileName();
    }
}
