/*
 * Supplies the XML element names for writing document items, generic over the item type. Each
 * property is an XName, which carries a namespace and a local name, for one item field such as
 * code, quantity, unit or VAT rate.
 */
using ralsaLio.Models.Documents;
using System.Xml.Linq;

namespace ralsaLio.Xml.XNameProviders.DocumentItems
{
    public interface IDocumentItemXNameProvider<TDocumentItem>
        where TDocumentItem : DocumentItemBase
    {
        XName NsItem { get; }

        XName NsItemCode { get; }

        XName NsItemCoefficient { get; }

        XName NsItemDiscountPercentage { get; }

        XName NsItemGuaranteeType { get; }

        XName NsItemHomeCurrency { get; }

        XName NsItemPayVat { get; }

        XName NsItemQuantity { get; }

        XName NsItemRateVat { get; }

        XName NsItemStockItem { get; }

        XName NsItemText { get; }

        XName NsItemUnit { get; }
    }
}
