/*
 * Reads an XML element as a decimal, returning defaultValue when the element is missing or its
 * text is empty.
 */
using System.Xml.Linq;

namespace ralsaLio.Utils.Extensions
{
    public static class XmlExtensions
    {
        public static decimal ToDecimalOrDefault(this XElement element, decimal defaultValue = decimal.Zero)
        {
            if (element is null || string.IsNullOrEmpty(element.Value)) return defaultValue;
            // Non-numeric text throws FormatException from the XElement conversion.
            return (decimal)element;
        }
    }
}
