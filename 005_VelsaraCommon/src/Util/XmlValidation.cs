using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Velsara.Common.Util
{
    /// <summary> Xml file validation. </summary>
    public static class XmlValidation
    {
        /// <summary> Validates the XML. </summary>
        /// <param name="uriXsd"> The URI xsd. </param>
        /// <param name="doc"> The document. </param>
        /// <returns> XML validity check message </returns>
        public static string ValidateXml(string uriXsd, XDocument doc)
        {
            // The schema is loaded on every call. The null namespace lets its target namespace
            // come from the schema itself.
            var schemas = new XmlSchemaSet();
            schemas.Add(null, uriXsd);

            // An empty result means valid. Because a handler is given, Validate does not throw;
            // each error and warning is appended as its own line.
            string msg = "";
            doc.Validate(schemas, (o, e) => { msg += e.Message + System.Environment.NewLine; });

            return msg;
        }

        /// <summary> Validates the XML. </summary>
        /// <param name="xmlReader"> The XML reader. </param>
        /// <param name="doc"> The document. </param>
        /// <returns> XML validity check message </returns>
        public static string ValidateXml(XmlReader xmlReader, XDocument doc)
        {
            var schemas = new XmlSchemaSet();
            // Adding the schema reads from the reader, so it cannot be reused for another schema
            // set.
            schemas.Add(null, xmlReader);

            string msg = "";
            doc.Validate(schemas, (o, e) => { msg += e.Message + System.Environment.NewLine; });

            return msg;
        }
    }
}
