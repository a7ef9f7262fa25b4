using System.Xml.Linq;

namespace Velsara.Common.Extensions
{
    public static class XElementExtensions
    {
        /// <summary>
        /// Follows the path of child element names; null when an element on the way is missing.
        /// </summary>
        public static XElement ElementWithPath(this XElement element, params XName[] path)
        {
            foreach (XName name in path)
            {
                element = element?.Element(name);
            }

            return element;
        }
    }
}
