/*
 * Names the XML elements of a category record. The detail wrapper sits in the list namespace,
 * while the category element and all its children, including the nested subCategories element, use
 * the category namespace.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    public class WarehouseCategoryXmlName
    {
        private const string CategoryDetail = "categoryDetail";
        private const string Category = "category";
        private const string Sequence = "sequence";
        private const string Displayed = "displayed";
        private const string Picture = "picture";
        private const string SubCategories = "subCategories";

        public static readonly XName LstCategoryDetail = XmlNamespace.LstNamespace + CategoryDetail;
        public static readonly XName CtgCategory = XmlNamespace.CtgNamespace + Category;
        /// <summary>
        /// id, name and description are written inline rather than as constants, but they build
        /// XNames the same way as the others.
        /// </summary>
        public static readonly XName CtgId = XmlNamespace.CtgNamespace + "id";
        public static readonly XName CtgName = XmlNamespace.CtgNamespace + "name";
        public static readonly XName CtgDescription = XmlNamespace.CtgNamespace + "description";
        public static readonly XName CtgSequence = XmlNamespace.CtgNamespace + Sequence;
        public static readonly XName CtgDisplayed = XmlNamespace.CtgNamespace + Displayed;
        public static readonly XName CtgPicture = XmlNamespace.CtgNamespace + Picture;
        public static readonly XName CtgSubCategories = XmlNamespace.CtgNamespace + SubCategories;
    }
}
