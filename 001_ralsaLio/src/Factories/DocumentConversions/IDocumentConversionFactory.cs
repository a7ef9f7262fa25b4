/*
 * Converts a document of one kind into a document of another kind, each with its own item type.
 * Only the target document needs a parameterless constructor, while both item types need one.
 */
using ralsaLio.Models.Documents;

namespace ralsaLio.Factories.DocumentConversions
{
    public interface IDocumentConversionFactory<TDocument, TDocumentItem, TConvertDocument, TConvertDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
        where TConvertDocument : DocumentBase<TConvertDocumentItem>, new()
        where TConvertDocumentItem : DocumentItemBase, new()
    {
        TConvertDocument ConvertToOtherDocument(TDocument document);
    }
}
