/*
 * Names the storage list elements in the list namespace. It also exposes four public local-name
 * strings that carry no namespace.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    public class WarehouseDivisionXmlName
    {
        private const string ListStorage = "listStorage";
        private const string ItemStorage = "itemStorage";
        private const string SubStorages = "subStorages";

        /// <summary>
        /// These stay bare strings with no XName, so callers add any namespace themselves.
        /// </summary>
        public const string Code = "code";
        public const string IdStore = "idStore";
        public const string OfferTo = "offerTo";
        public const string AllowNegInvBalance = "allowNegInvBalance";

        public static readonly XName LstListStorage = XmlNamespace.LstNamespace + ListStorage;
        public static readonly XName LstItemStorage = XmlNamespace.LstNamespace + ItemStorage;
        public static readonly XName LstSubStorages = XmlNamespace.LstNamespace + SubStorages;
    }
}
