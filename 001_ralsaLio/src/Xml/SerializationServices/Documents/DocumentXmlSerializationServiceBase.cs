/*
 * Builds one XML data pack from a set of documents. GetXmlDocuments creates the pack root through
 * GetRequestXml and adds one dataPackItem per document, which CreateDocumentDataPackItem
 * assembles. The header fields, the item details, the summary and the home-currency totals are
 * filled in by that method's helpers. Items come either from a dictionary keyed by document Id or
 * from each document's own Items. Two dictionaries live for the whole call and cache
 * business-partner and stock-item ids found in the repositories, so later documents reuse them.
 * Subclasses supply the payment element and the extra header, after-items and after-summary
 * elements, and they may add per-item elements.
 */
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Exceptions;
using ralsaLio.Models.Documents;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Utils;
using ralsaLio.Xml.XNameProviders.Documents;
using ralsaLio.Xml.XNameProviders.DocumentItems;
using Velsara.Calculations.VatCalculation.Constants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velsara.Common.Extensions;

namespace ralsaLio.Xml.SerializationServices.Documents
{
    public abstract class DocumentXmlSerializationServiceBase<TDocument, TDocumentItem> : XmlSerializationServiceBase, IDocumentXmlSerializationService<TDocument, TDocumentItem>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        private IDocumentXNameProvider<TDocument, TDocumentItem> documentXNameProvider;
        /// <summary>
        /// Resolved from the container on first access, then kept for the life of this instance;
        /// ItemXNameProvider below works the same way.
        /// </summary>
        protected IDocumentXNameProvider<TDocument, TDocumentItem> DocumentXNameProvider => documentXNameProvider ?? (documentXNameProvider = ContainerProvider.Resolve<IDocumentXNameProvider<TDocument, TDocumentItem>>());

        private IDocumentItemXNameProvider<TDocumentItem> itemXNameProvider;
        private IDocumentItemXNameProvider<TDocumentItem> ItemXNameProvider => itemXNameProvider ?? (itemXNameProvider = ContainerProvider.Resolve<IDocumentItemXNameProvider<TDocumentItem>>());

        public abstract string FolderName { get; }

        /// <summary>
        /// Passes no item dictionary, so every document's items are taken from its own Items
        /// collection; packageNumber becomes the pack id.
        /// </summary>
        public List<XDocument> GetXmlDocuments(IEnumerable<TDocument> documents, int packageNumber, bool isForOlderPohoda)
        {
            return GetXmlDocuments(documents, null, packageNumber, isForOlderPohoda);
        }

        /// <summary>
        /// Passes no package number, so the pack's id attribute is written empty; items come only
        /// from the dictionary.
        /// </summary>
        public List<XDocument> GetXmlDocuments(IEnumerable<TDocument> documents, Dictionary<Guid, List<TDocumentItem>> documentItems, bool isForOlderPohoda)
        {
            return GetXmlDocuments(documents, documentItems, null, isForOlderPohoda);
        }

        /// <summary>
        /// Always returns a list holding exactly one XDocument, whatever the number of documents;
        /// with no documents the root has no items.
        /// </summary>
        private List<XDocument> GetXmlDocuments(IEnumerable<TDocument> documents, Dictionary<Guid, List<TDocumentItem>> documentItems, int? packageNumber, bool isForOlderPohoda)
        {
            List<XDocument> xDocuments = new List<XDocument>();
            // standalone is false here, so the declaration reads standalone "no".
            var xDocument = GetRequestXml(packageNumber, ActiveCompany.IdentificationNumber, ActiveCompany.Key, false);

            // Both caches are shared by every document in this call, so a partner or stock item
            // used by many documents is looked up once if found.
            Dictionary<Guid, int> stockItemPhIds = new Dictionary<Guid, int>();

            Dictionary<Guid, int> businessPartnerPhIds = new Dictionary<Guid, int>();

            foreach (var document in documents)
            {
                List<TDocumentItem> docItems = new List<TDocumentItem>();

                if (documentItems != null)
                {
                    // A document missing from the dictionary keeps the empty list, so
                    // GetDocumentItemsElements returns null and no detail element is written for
                    // it.
                    if (documentItems.ContainsKey(document.Id))
                    {
                        docItems = documentItems[document.Id];
                    }
                }
                else
                {
                    docItems = document.Items.ToList();
                }

                // CreateDocumentDataPackItem fills both caches as a side effect, so later
                // iterations see ids found for earlier documents.
                xDocument.Root?.Add(CreateDocumentDataPackItem(document, docItems, stockItemPhIds, businessPartnerPhIds, isForOlderPohoda));
            }

            xDocuments.Add(xDocument);

            return xDocuments;
        }

        protected XElement CreateDocumentDataPackItem(
            TDocument document,
            List<TDocumentItem> documentItems,
            Dictionary<Guid, int> stockItemPhIds,
            Dictionary<Guid, int> businessPartnerPhIds,
            bool isForOlderPohoda)
        {
            // The child order here fixes the element order in the output. LINQ to XML skips null
            // content, so helpers that return null simply leave their element out. The date is
            // written as yyyy-MM-dd, RoundingDocument as its lowercased text, and roundingVat is
            // always "none". When isForOlderPohoda is true, the VAT-inclusive price method element
            // is left out of the summary.
            return new XElement(CommonXmlName.DatDataPackItem, new XAttribute("version", XmlVersion), new XAttribute("id", document.Id),
                new XElement(DocumentXNameProvider.NsDocument,
                    new XAttribute("version", XmlVersion),
                    new XAttribute(XNamespace.Xmlns + DocumentXNameProvider.NamespacePreffix, DocumentXNameProvider.Namespace),
                    new XElement(DocumentXNameProvider.NsHeader,
                        new XElement(DocumentXNameProvider.NsNumber, new XElement(TypeXmlName.TypNumberRequested, document.DocumentNumber)),
                        new XElement(DocumentXNameProvider.NsDate, document.Date.ToString("yyyy-MM-dd")),
                        new XElement(DocumentXNameProvider.NsText, document.Text),
                        GetPaymentMethodElement(document, isForOlderPohoda),
                        GetCentreElement(document.Centre, DocumentXNameProvider.NsCentre),
                        GetActivityElement(document.Operation, DocumentXNameProvider.NsActivity),
                        new XElement(DocumentXNameProvider.NsNote, document.Note),
                        new XElement(DocumentXNameProvider.NsInternalNote, document.InternalNote),
                        new XElement(DocumentXNameProvider.NsValidate, new XElement(TypeXmlName.TypInStock, true)),
                        GetDocumentBusinessPartnerElement(document, businessPartnerPhIds, DocumentXNameProvider.NsPartnerIdentity),
                        GetAdditionalHeaderElements(document)
                    ),
                    GetDocumentItemsElements(documentItems, stockItemPhIds, DocumentXNameProvider.NsDetail),
                    GetElementsAfterItems(document, isForOlderPohoda),
                    new XElement(DocumentXNameProvider.NsSummary,
                        new XElement(DocumentXNameProvider.NsRoundingVat, "none"),
                        new XElement(DocumentXNameProvider.NsRoundingDocument, document.RoundingDocument.ToString().ToLower()),
                        new XElement(DocumentXNameProvider.NsCalculateVat, false),
                        isForOlderPohoda ? null : GetTypeCalculateVatInclusivePriceElement(document, DocumentXNameProvider.NsTypeCalculateVatInclusivePrice),
                        GetHomeCurrencyElement(document, DocumentXNameProvider.NsHomeCurrency)
                    ),
                    GetElementsAfterSummary(document)
                )
            );
        }

        /// <summary>
        /// Each subclass builds its own payment element; the isForOlderPohoda flag is passed
        /// through so it can vary its output.
        /// </summary>
        protected abstract XElement GetPaymentMethodElement(TDocument document, bool isForOlderPohoda);

        /// <summary>
        /// Always returns the named element, which is empty when the document has no
        /// BusinessPartnerId. When a usable id is found, the id and the address are written;
        /// otherwise only the address is written, marked linkToAddress.
        /// </summary>
        protected XElement GetDocumentBusinessPartnerElement(TDocument document, Dictionary<Guid, int> businessPartnerPhIds, XName businessPartnerElementName)
        {
            XElement documentBusinessPartnerElement = new XElement(businessPartnerElementName);

            if (document.BusinessPartnerId.HasValue)
            {
                int? businessPartnerPhId = null;

                // Ids are cached only when the repository finds one, so a partner without an id is
                // queried again for every document that uses it.
                if (businessPartnerPhIds.ContainsKey(document.BusinessPartnerId.Value))
                {
                    businessPartnerPhId = businessPartnerPhIds[document.BusinessPartnerId.Value];
                }
                else
                {
                    var phId = ContainerProvider.Resolve<BusinessPartnerRepository>().GetBusinessPartnerPhId(document.BusinessPartnerId.Value);
                    if (phId.HasValue)
                    {
                        businessPartnerPhId = phId.Value.Value;

                        businessPartnerPhIds.Add(document.BusinessPartnerId.Value, businessPartnerPhId.Value);
                    }
                }

                // An id of -1 is handled like a missing id and falls through to the linkToAddress
                // branch.
                if (businessPartnerPhId.HasValue && businessPartnerPhId.Value != -1)
                {
                    documentBusinessPartnerElement.Add(new XElement(CommonXmlName.TypId, businessPartnerPhId.Value));

                    documentBusinessPartnerElement.Add(GetDocumentBusinessPartnerInfo(document, false));

                    return documentBusinessPartnerElement;
                }
                else
                {
                    documentBusinessPartnerElement.Add(GetDocumentBusinessPartnerInfo(document, true));
                }
            }

            return documentBusinessPartnerElement;
        }

        /// <summary>
        /// Builds the address block from the document's own partner fields; linkToAddress true adds
        /// the attribute, false leaves it out.
        /// </summary>
        private static XElement GetDocumentBusinessPartnerInfo(TDocument document, bool linkToAddress)
        {
            return new XElement(CommonXmlName.TypAddress,
                linkToAddress ? new XAttribute("linkToAddress", true) : null,
                XmlHelper.ToXElement(document.IdentificationNumber, CommonXmlName.TypIdentificationNumber),
                XmlHelper.ToXElement(document.TaxIdentificationNumber, CommonXmlName.TypTaxIdentificationNumber),
                XmlHelper.ToXElement(document.CompanyName, CommonXmlName.TypCompany),
                XmlHelper.ToXElement(document.Name, CommonXmlName.TypName),
                XmlHelper.ToXElement(document.Division, CommonXmlName.TypDivision),
                XmlHelper.ToXElement(document.City, CommonXmlName.TypCity),
                XmlHelper.ToXElement(document.Street, CommonXmlName.TypStreet),
                XmlHelper.ToXElement(document.Zip, CommonXmlName.TypZip),
                document.Country.IsNullOrWhiteSpace() ? null : new XElement(CommonXmlName.TypCountry, new XElement(CommonXmlName.TypIds, document.Country)),
                XmlHelper.ToXElement(document.MobilePhone, CommonXmlName.TypMobilPhone)
            );
        }

        /// <summary>
        /// Builds one item element per document item and wraps them in detailElementName. Returns
        /// null for an empty list so that no empty detail element is written. The repository is
        /// resolved once per call, not once per item.
        /// </summary>
        protected XElement GetDocumentItemsElements(List<TDocumentItem> documentItems, Dictionary<Guid, int> stockItemPhIds, XName detailElementName)
        {
            var stockItemRepository = ContainerProvider.Resolve<StockItemRepository>();

            List<XElement> itemElements = new List<XElement>();

            foreach (var item in documentItems)
            {
                int? stockItemPhId = null;

                // Only stock items that have an ItemTemplateId get a stock id; any other item is
                // written with stockItemPhId null.
                if (item.IsStockItem == true)
                {
                    if (item.ItemTemplateId.HasValue)
                    {
                        if (stockItemPhIds.ContainsKey(item.ItemTemplateId.Value))
                        {
                            stockItemPhId = stockItemPhIds[item.ItemTemplateId.Value];
                        }
                        else
                        {
                            var phId =
                                stockItemRepository.GetStockItemPhId(item.ItemTemplateId.Value);
                            // As with partners, only found ids are cached; a template with no id
                            // is looked up again each time it appears.
                            if (phId.HasValue)
                            {
                                stockItemPhId = phId.Value.Value;

                                stockItemPhIds.Add(item.ItemTemplateId.Value, stockItemPhId.Value);
                            }
                        }
                    }
                }

                // A null stockItemPhId means the item element gets no stockItem child.
                XElement itemElement = ConstructDocumentItemElement(item, stockItemPhId);

                itemElements.Add(itemElement);
            }

            if (itemElements.Any())
            {
                return new XElement(detailElementName, itemElements);
            }

            return null;
        }

        /// <summary>
        /// Writes the item fields in a fixed order; centre, activity and note use the document name
        /// provider's names, not the item provider's. The stock item reference carries both the
        /// numeric id and the item code, with insertAttachStock false.
        /// </summary>
        private XElement ConstructDocumentItemElement(TDocumentItem item, int? stockItemPhId)
        {
            return new XElement(ItemXNameProvider.NsItem,
                new XElement(ItemXNameProvider.NsItemCode, item.Code),
                new XElement(ItemXNameProvider.NsItemText, item.Text),
                new XElement(ItemXNameProvider.NsItemQuantity, item.Quantity),
                new XElement(ItemXNameProvider.NsItemRateVat, VatSortTypeXml.GetXmlType(item.VatRate)),
                new XElement(ItemXNameProvider.NsItemPayVat, item.IsVatIncluded),
                new XElement(ItemXNameProvider.NsItemDiscountPercentage, item.DiscountPercentage),
                new XElement(ItemXNameProvider.NsItemHomeCurrency,
                    new XElement(TypeXmlName.TypUnitPrice, item.UnitPrice),
                    new XElement(CommonXmlName.TypPrice, item.Price),
                    new XElement(TypeXmlName.TypPriceVat, item.Vat)
                ),
                stockItemPhId.HasValue ? new XElement(ItemXNameProvider.NsItemStockItem,
                    new XElement(TypeXmlName.TypStockItem, new XElement(CommonXmlName.TypId, stockItemPhId.Value), new XElement(CommonXmlName.TypIds, item.Code),
                        new XAttribute("insertAttachStock", false)
                    )
                ) : null,
                GetCentreElement(item.Centre, DocumentXNameProvider.NsCentre),
                GetActivityElement(item.Operation, DocumentXNameProvider.NsActivity),
                GetNoteElement(item.AdditionalText, DocumentXNameProvider.NsNote),
                GetAdditionalDocumentItemElements(item)
            );
        }

        /// <summary>
        /// Hook for subclasses; the null default adds nothing, because LINQ to XML ignores null
        /// content.
        /// </summary>
        protected virtual IEnumerable<XElement> GetAdditionalDocumentItemElements(TDocumentItem item)
        {
            return null;
        }

        protected abstract IEnumerable<XElement> GetAdditionalHeaderElements(TDocument document);

        protected abstract IEnumerable<XElement> GetElementsAfterItems(TDocument document, bool isForOlderPohoda);

        /// <summary>
        /// Called only when isForOlderPohoda is false; a null result leaves the element out of the
        /// summary.
        /// </summary>
        protected static XElement GetTypeCalculateVatInclusivePriceElement(TDocument document,
            XName elementName)
        {
            string vatCalculationMethod;

            // Unknown writes no element, RoundedCoefficient and ExactCoefficient map to their text
            // values, and any other value throws.
            switch (document.VatCalculationMethod)
            {
                case VatCalculationMethodEnum.Unknown:
                    return null;
                case VatCalculationMethodEnum.RoundedCoefficient:
                    vatCalculationMethod = "VATOriginalMethod";
                    break;
                case VatCalculationMethodEnum.ExactCoefficient:
                    vatCalculationMethod = "VATNewMethod";
                    break;
                default:
                    throw new EnumValueNotImplementedException<VatCalculationMethodEnum>(
                        document.VatCalculationMethod);
            }

            return new XElement(elementName, vatCalculationMethod);
        }

        protected abstract IEnumerable<XElement> GetElementsAfterSummary(TDocument document);

        /// <summary>
        /// A missing centre gives null, so no centre element is written; GetActivityElement follows
        /// the same rule.
        /// </summary>
        protected static XElement GetCentreElement(int? centre, XName elementName)
        {
            if (!centre.HasValue)
            {
                return null;
            }

            return new XElement(elementName, new XElement(CommonXmlName.TypId, centre.Value));
        }

        protected static XElement GetActivityElement(int? operation, XName elementName)
        {
            if (!operation.HasValue)
            {
                return null;
            }

            return new XElement(elementName, new XElement(CommonXmlName.TypId, operation.Value));
        }

        /// <summary>
        /// Null, empty or whitespace-only text gives no note element.
        /// </summary>
        protected static XElement GetNoteElement(string additionalText, XName elementName)
        {
            if (!additionalText.IsNullOrWhiteSpace())
            {
                return new XElement(elementName, additionalText);
            }

            return null;
        }

        /// <summary>
        /// Writes every VAT-band total unconditionally, zero values included, with RoundingAmount
        /// nested inside a round element.
        /// </summary>
        protected static XElement GetHomeCurrencyElement(TDocument document, XName elementName)
        {
            return new XElement(elementName,
                new XElement(TypeXmlName.TypPriceNone, document.Price),
                new XElement(TypeXmlName.TypPriceLow, document.PriceLow),
                new XElement(TypeXmlName.TypPriceLowVat, document.PriceLowVat),
                new XElement(TypeXmlName.TypPriceHigh, document.PriceHigh),
                new XElement(TypeXmlName.TypPriceHighVat, document.PriceHighVat),
                new XElement(TypeXmlName.TypPriceThird, document.PriceThird),
                new XElement(TypeXmlName.TypPriceThirdVat, document.PriceThirdVat),
                new XElement(TypeXmlName.TypRound,
                    new XElement(TypeXmlName.TypPriceRound, document.RoundingAmount)
                )
            );
        }
    }
}
