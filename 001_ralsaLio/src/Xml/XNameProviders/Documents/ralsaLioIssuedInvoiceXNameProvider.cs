/*
 * Supplies the element names for issued invoices, each built on access by XName.Get from a fixed
 * local name and the namespace that Namespace returns. Because XName instances are atomized,
 * repeated calls return the same object, so results can be compared with == or used as dictionary
 * keys. Local names such as date or summary also appear in the receipt provider, but the
 * namespaces differ, so those names do not match each other's elements.
 */
using ralsaLio.Models.Documents.Invoices;
using System.Xml.Linq;

namespace ralsaLio.Xml.XNameProviders.Documents
{
    public class ralsaLioIssuedInvoiceXNameProvider : IDocumentXNameProvider<IssuedInvoice, IssuedInvoiceItem>
    {
        /// <summary>
        /// The string converts implicitly to XNamespace on each call, and every Ns property below
        /// reads NamespaceName from it, so changing this value moves all the names at once.
        /// </summary>
        public XNamespace Namespace => "http://www.velsara.cz/schema/version_2/invoice.xsd";
        /// <summary>
        /// This is only a prefix string; no name in this class depends on it.
        /// </summary>
        public string NamespacePreffix => "ft";
        public XName NsActivity => XName.Get("activity", Namespace.NamespaceName);
        public XName NsCalculateVat => XName.Get("calculateVAT", Namespace.NamespaceName);
        /// <summary>
        /// Centre and text each have their own element in the invoice header.
        /// </summary>
        public XName NsCentre => XName.Get("centre", Namespace.NamespaceName);
        public XName NsDate => XName.Get("date", Namespace.NamespaceName);
        public XName NsDetail => XName.Get("detail", Namespace.NamespaceName);
        public XName NsDocument => XName.Get("issuedInvoice", Namespace.NamespaceName);
        public XName NsDocumentResponse => XName.Get("invoiceResponse", Namespace.NamespaceName);
        public XName NsHeader => XName.Get("invoiceHeader", Namespace.NamespaceName);
        public XName NsHomeCurrency => XName.Get("homeCurrency", Namespace.NamespaceName);
        /// <summary>
        /// Internal notes have their own "intNote" element, as in the other documents.
        /// </summary>
        public XName NsInternalNote => XName.Get("intNote", Namespace.NamespaceName);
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
