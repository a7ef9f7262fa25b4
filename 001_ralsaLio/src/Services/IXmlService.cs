/*
 * Validates an XDocument, returning a string, with validity flag and error text properties.
 */
using System.Xml.Linq;

namespace ralsaLio.Services
{
    public interface IXmlService
    {
        bool IsValid { get; set; }

        string ValidationErrors { get; set; }

        string Validate(XDocument document);
    }
}
