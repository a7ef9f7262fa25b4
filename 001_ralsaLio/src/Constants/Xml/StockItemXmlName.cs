/*
 * Provides the qualified XML element names for reading and writing stock item records. Each
 * private constant holds a local name. Each public XName pairs one of those local names with the
 * stock namespace, except LstkStock, which uses the list-stock namespace. Callers compare or build
 * elements through these XNames rather than through the bare strings.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    public class StockItemXmlName
    {
        private const string Stock = "stock";
        private const string StockHeader = "stockHeader";
        private const string StockPrice = "stockPrice";
        private const string Code = "code";
        private const string Unit = "unit";
        /// <summary>
        /// EAN, PLU and EETItem are upper-case in the XML. XName matching is case-sensitive, so
        /// these must keep their exact spelling.
        /// </summary>
        private const string Ean = "EAN";
        private const string Plu = "PLU";
        private const string StockType = "stockType";
        private const string SellingPrice = "sellingPrice";
        private const string SellingVatRate = "sellingRateVAT";
        /// <summary>
        /// Unlike the other local names it is public and has no matching XName here, so callers get
        /// only the bare string.
        /// </summary>
        public const string IsVatIncluded = "payVAT";
        private const string Count = "count";
        private const string Storage = "storage";
        private const string Categories = "categories";
        private const string IdCategory = "idCategory";
        private const string StockPriceItem = "stockPriceItem";
        private const string StockAttach = "stockAttach";
        private const string AttachItem = "attachItem";
        private const string NotExpedite = "notExpedite";
        private const string Quantity = "quantity";
        private const string IsSerialNumber = "isSerialNumber";
        private const string IsBatch = "isBatch";
        private const string IsSales = "isSales";
        private const string Reservation = "reservation";
        private const string Reclamation = "reclamation";
        private const string Service = "service";
        private const string EetItem = "EETItem";
        private const string StockDetail = "stockDetail";
        /// <summary>
        /// The same local name also appears in TypeXmlName under the type namespace. The two XNames
        /// differ and do not match each other's elements.
        /// </summary>
        private const string StockItem = "stockItem";
        private const string NameComplement = "nameComplement";

        /// <summary>
        /// Adding a string to an XNamespace yields an XName. The name then equals any element with
        /// that namespace and local name, whatever prefix the document uses.
        /// </summary>
        public static readonly XName StkStockHeader = XmlNamespace.StkNamespace + StockHeader;
        /// <summary>
        /// "id" and "name" are written inline rather than as constants, but they are qualified the
        /// same way.
        /// </summary>
        public static readonly XName StkId = XmlNamespace.StkNamespace + "id";
        /// <summary>
        /// The only name here in the list-stock namespace.
        /// </summary>
        public static readonly XName LstkStock = XmlNamespace.LStkNamespace + Stock;

        public static readonly XName StkStockType = XmlNamespace.StkNamespace + StockType;
        public static readonly XName StkCode = XmlNamespace.StkNamespace + Code;
        public static readonly XName StkName = XmlNamespace.StkNamespace + "name";
        public static readonly XName StkUnit = XmlNamespace.StkNamespace + Unit;
        public static readonly XName StkEan = XmlNamespace.StkNamespace + Ean;
        public static readonly XName StkPlu = XmlNamespace.StkNamespace + Plu;
        public static readonly XName StkSellingPrice = XmlNamespace.StkNamespace + SellingPrice;
        /// <summary>
        /// The local name is "sellingRateVAT", in a different word order from the constant's name,
        /// so the string must not be rewritten to follow the field name.
        /// </summary>
        public static readonly XName StkSellingRateVat = XmlNamespace.StkNamespace + SellingVatRate;
        public static readonly XName StkCount = XmlNamespace.StkNamespace + Count;
        public static readonly XName StkStorage = XmlNamespace.StkNamespace + Storage;
        public static readonly XName StkCategories = XmlNamespace.StkNamespace + Categories;
        public static readonly XName StkIdCategory = XmlNamespace.StkNamespace + IdCategory;
        public static readonly XName StkStockPriceItem = XmlNamespace.StkNamespace + StockPriceItem;
        public static readonly XName StkStockPrice = XmlNamespace.StkNamespace + StockPrice;

        public static readonly XName StkStockAttach = XmlNamespace.StkNamespace + StockAttach;
        public static readonly XName StkAttachItem = XmlNamespace.StkNamespace + AttachItem;

        public static readonly XName StkNotExpedite = XmlNamespace.StkNamespace + NotExpedite;
        public static readonly XName StkQuantity = XmlNamespace.StkNamespace + Quantity;
        public static readonly XName StkIsSerialNumber = XmlNamespace.StkNamespace + IsSerialNumber;
        public static readonly XName StkIsBatch = XmlNamespace.StkNamespace + IsBatch;
        public static readonly XName StkIsSales = XmlNamespace.StkNamespace + IsSales;
        public static readonly XName StkReservation = XmlNamespace.StkNamespace + Reservation;
        public static readonly XName StkReclamation = XmlNamespace.StkNamespace + Reclamation;
        public static readonly XName StkService = XmlNamespace.StkNamespace + Service;
        public static readonly XName StkEetItem = XmlNamespace.StkNamespace + EetItem;

        public static readonly XName StkStockDetail = XmlNamespace.StkNamespace + StockDetail;
        public static readonly XName StkStockItem = XmlNamespace.StkNamespace + StockItem;
        public static readonly XName StkNameComplement = XmlNamespace.StkNamespace + NameComplement;
    }
}
