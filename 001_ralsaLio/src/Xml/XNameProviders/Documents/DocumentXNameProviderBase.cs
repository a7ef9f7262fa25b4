/*
 * Supplies the qualified XML names of document elements. Names shared by every document type are
 * fixed local names, while the document, response, header, detail and summary names come from a
 * subclass. Every name is joined with the subclass's namespace each time it is read, so one
 * subclass fixes the whole naming for its document type.
 */
using System.Xml.Linq;
using ralsaLio.Models.Documents;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Xml.XNameProviders.Documents
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class DocumentXNameProviderBase<TDocument, TDocumentItem> : IDocumentXNameProvider<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        /// <summary>
        /// Local names shared by every document type; the public properties qualify them with the
        /// subclass's namespace.
        /// </summary>
        private const string Number = "number";
        private const string Date = "date";
        private const string Text = "text";
        private const string PartnerIdentity = "partnerIdentity";
        private const string PaymentType = "paymentType";
        private const string Centre = "centre";
        private const string Activity = "activity";

        private const string RoundingDocument = "roundingDocument";
        private const string RoundingVat = "roundingVAT";
        private const string CalculateVat = "calculateVAT";
        private const string TypeCalculateVatInclusivePrice = "typeCalculateVATInclusivePrice";
        private const string HomeCurrency = "homeCurrency";
        private const string Validate = "validate";

        /// <summary>
        /// These five names use the local names from the abstract members below, so each document
        /// type gets its own element names.
        /// </summary>
        public XName NsDocument => Namespace + Document;
        public XName NsDocumentResponse => Namespace + DocumentResponse;

        public XName NsDetail => Namespace + Detail;
        public XName NsHeader => Namespace + Header;

        public XName NsNumber => Namespace + Number;
        public XName NsDate => Namespace + Date;
        public XName NsText => Namespace + Text;
        public XName NsPartnerIdentity => Namespace + PartnerIdentity;

        public XName NsPaymentType => Namespace + PaymentType;
        /// <summary>
        /// The note and internal-note names are written inline rather than as constants; the
        /// element name for the internal note is "intNote".
        /// </summary>
        public XName NsNote => Namespace + "note";
        public XName NsInternalNote => Namespace + "intNote";
        public XName NsActivity => Namespace + Activity;
        public XName NsCentre => Namespace + Centre;

        public XName NsSummary => Namespace + Summary;
        public XName NsRoundingDocument => Namespace + RoundingDocument;
        public XName NsRoundingVat => Namespace + RoundingVat;
        public XName NsCalculateVat => Namespace + CalculateVat;
        public XName NsTypeCalculateVatInclusivePrice => Namespace + TypeCalculateVatInclusivePrice;
        public XName NsHomeCurrency => Namespace + HomeCurrency;
        public XName NsValidate => Namespace + Validate;

        protected abstract string Document { get; }
        protected abstract string DocumentResponse { get; }
        protected abstract string Header { get; }
        protected abstract string Detail { get; }
        protected abstract string Summary { get; }

        /// <summary>
        /// The prefix is exposed for callers and is not used in building any name in this class.
        /// </summary>
        public abstract string NamespacePreffix { get; }
        public abstract XNamespace Namespace { get; }
    }
}
