/*
 * Supplies the qualified XML names of document item elements. Each name joins the namespace given
 * by a subclass with a fixed local name, so a subclass only picks the namespace and the item
 * element's name.
 */
using System.Xml.Linq;
using ralsaLio.Models.Documents;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Xml.XNameProviders.DocumentItems
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class DocumentItemXNameProviderBase<TDocumentItem> : IDocumentItemXNameProvider<TDocumentItem>
        where TDocumentItem : DocumentItemBase
    {
        /// <summary>
        /// Local names shared by every item type; the public properties below qualify them with the
        /// subclass's namespace.
        /// </summary>
        protected const string ItemText = "text";
        protected const string ItemQuantity = "quantity";
        protected const string ItemUnit = "unit";
        protected const string ItemCoefficient = "coefficient";
        protected const string ItemPayVat = "payVAT";
        protected const string ItemRateVat = "rateVAT";
        protected const string ItemDiscountPercentage = "discountPercentage";
        protected const string ItemHomeCurrency = "homeCurrency";
        protected const string ItemCode = "code";
        protected const string ItemGuaranteeType = "guaranteeType";
        protected const string ItemStockItem = "stockItem";


        /// <summary>
        /// Each property builds a new XName on every read from the current Namespace and local
        /// name.
        /// </summary>
        public XName NsItem => Namespace + Item;
        public XName NsItemText => Namespace + ItemText;
        public XName NsItemQuantity => Namespace + ItemQuantity;
        public XName NsItemUnit => Namespace + ItemUnit;
        public XName NsItemCoefficient => Namespace + ItemCoefficient;
        public XName NsItemPayVat => Namespace + ItemPayVat;
        public XName NsItemRateVat => Namespace + ItemRateVat;
        public XName NsItemDiscountPercentage => Namespace + ItemDiscountPercentage;
        public XName NsItemHomeCurrency => Namespace + ItemHomeCurrency;
        public XName NsItemCode => Namespace + ItemCode;
        public XName NsItemGuaranteeType => Namespace + ItemGuaranteeType;
        public XName NsItemStockItem => Namespace + ItemStockItem;

        /// <summary>
        /// Implemented by each subclass; Item is the item element's local name, and Namespace
        /// qualifies it and every other item name.
        /// </summary>
        protected abstract XNamespace Namespace { get; }
        protected abstract string Item { get; }
    }
}
