/*
 * Contract, per document type, that supplies two XML export file names: one for a single document,
 * one for several.
 */
using ralsaLio.Models.Documents;

namespace ralsaLio.Services.XmlFileNameProviders
{
    public interface IDocumentXmlFileNameProvider<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        string GetDocumentExportXmlFileName();

        string GetDocumentsExportXmlFileName();
    }
}
