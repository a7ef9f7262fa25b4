/*
 * Supplies the element names for issued receipts in the same way as the invoice provider: each
 * property builds an XName in the namespace from Namespace on every access. Only the document,
 * response, header and internal-note local names differ from the invoice set. The other names
 * reuse the invoice's local names and differ from them by namespace alone.
 */
using ralsaLio.Models.Documents.Receipts;
using System.Xml.Linq;

namespace ralsaLio.Xml.XNameProviders.Documents
{
    public class ralsaLioIssuedReceiptXNameProvider : IDocumentXNameProvider<IssuedReceipt, IssuedReceiptItem>
    {
        public XNamespace Namespace => "http://www.velsara.cz/schema/version_2/prijemka.xsd";
        public string NamespacePreffix => "rc";
        public XName NsActivity => XName.Get("activity", Namespace.NamespaceName);
        public XName NsCalculateVat => XName.Get("calculateVAT", Namespace.NamespaceName);
        /// <summary>
        /// Centre, internal note and text each have their own element name, so a change to one
        /// does not affect the others.
        /// </summary>
        public XName NsCentre => XName.Get("centre", Namespace.NamespaceName);
        public XName NsDate => XName.Get("date", Namespace.NamespaceName);
        public XName NsDetail => XName.Get("detail", Namespace.NamespaceName);
        public XName NsDocument => XName.Get("prijemka", Namespace.NamespaceName);
        /// <summary>
        /// The response element uses the short local name rcResponse rather than one built from
        /// prijemka, so the document and response names cannot be derived from each other.
        /// </summary>
        public XName NsDocumentResponse => XName.Get("rcResponse", Namespace.NamespaceName);
        public XName NsHeader => XName.Get("prijemkaHeader", Namespace.NamespaceName);
        public XName NsHomeCurrency => XName.Get("homeCurrency", Namespace.NamespaceName);
        /// <summary>
        /// This is spelled out as internalNote, whereas the invoice provider uses intNote, so an
        /// element written under one local name is not found under the other.
        /// </summary>
        public XName NsInternalNote => XName.Get("internalNote", Namespace.NamespaceName);
        public XName NsNote => XName.Get("note", Namespace.NamespaceName);
        public XName NsNumber => XName.Get("number", Namespace.NamespaceName);
        public XName NsPartnerIdentity => XName.Get("partnerIdentity", Namespace.NamespaceName);
        public XName NsPaymentType => XName.Get("paymentType", Namespace.NamespaceName);
        public XName NsRoundingDocument => XName.Get("roundingDocument", Namespace.NamespaceName);
        public XName NsRoundingVat => XName.Get("roundingVAT", Namespace.NamespaceName);
        public XName NsSummary => XName.Get("summary", Namespace.NamespaceName);
        public XName NsText => XName.Get("text", Namespace.NamespaceName);
        public XName NsTypeCalculateVatInclusivePrice => XName.Get("typeCalculateVATInclusivePrice", Namespace.NamespaceName);
        public XName NsValidate => XName.Get("validate", Namespace.NamespaceName);
    }
}
