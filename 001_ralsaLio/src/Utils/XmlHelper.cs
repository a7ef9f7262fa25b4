/*
 * Wraps a string as the text of a new element with the given name, and returns null for null
 * content.
 */
using System.Xml.Linq;

namespace ralsaLio.Utils
{
    public static class XmlHelper
    {
        public static XElement ToXElement(this string content, XName name)
        {
            return content == null ? null : new XElement(name, content);
        }
    }
}
