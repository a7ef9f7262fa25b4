/*
 * Declares a namespace, a prefix string and the qualified XML element names for one pair of
 * document and item types. Each implementation supplies its own namespace and local names.
 */
using ralsaLio.Models.Documents;
using System.Xml.Linq;

namespace ralsaLio.Xml.XNameProviders.Documents
{
    /// <summary>
    /// The constraints tie a provider to a document type built on DocumentBase over its own item
    /// type, and that item type must have a public parameterless constructor.
    /// </summary>
    public interface IDocumentXNameProvider<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        XNamespace Namespace { get; }
        string NamespacePreffix { get; }
        XName NsActivity { get; }
        XName NsCalculateVat { get; }
        XName NsCentre { get; }
        XName NsDate { get; }
        XName NsDetail { get; }
        XName NsDocument { get; }
        XName NsDocumentResponse { get; }
        XName NsHeader { get; }
        XName NsHomeCurrency { get; }
        XName NsInternalNote { get; }
        XName NsNote { get; }
        XName NsNumber { get; }
        XName NsPartnerIdentity { get; }
        XName NsPaymentType { get; }
        XName NsRoundingDocument { get; }
        XName NsRoundingVat { get; }
        XName NsSummary { get; }
        XName NsText { get; }
        XName NsTypeCalculateVatInclusivePrice { get; }
        XName NsValidate { get; }
    }
}
