// Stands in for 002's DroidXmlService: validates XML against the app's embedded data.xsd.
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using ralsaLio.Services;

namespace Host.Droid
{
    public class HostXmlService : IXmlService
    {
        private XmlSchemaSet SchemaSet { get; set; }

        public bool IsValid { get; set; }

        public string ValidationErrors { get; set; }

        /// <summary>
        /// The error messages (warnings aside), empty when the document is valid.
        /// </summary>
        public string Validate(XDocument document)
        {
            IsValid = true;
            ValidationErrors = string.Empty;
            if (SchemaSet == null)
            {
                Initialize();
            }

            document.Validate(SchemaSet, (sender, args) =>
            {
                if (args.Severity == XmlSeverityType.Error)
                {
                    IsValid = false;
                    ValidationErrors = ValidationErrors + args.Message + Environment.NewLine;
                }
            });
            return ValidationErrors;
        }

        private void Initialize()
        {
            SchemaSet = new XmlSchemaSet { XmlResolver = new ResourceXsdResolver() };
            using (Stream resourceStream = typeof(IXmlService).GetTypeInfo().Assembly.GetManifestResourceStream("ralsaLio.Resources.Xsd.data.xsd"))
            using (XmlReader xmlReader = XmlReader.Create(resourceStream))
            {
                SchemaSet.Add("http://www.velsara.cz/schema/version_2/data.xsd", xmlReader);
            }

            SchemaSet.Compile();
        }

        /// <summary>
        /// Schemas that data.xsd refers to come from the app's embedded resources too.
        /// </summary>
        private class ResourceXsdResolver : XmlUrlResolver
        {
            public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                return typeof(IXmlService).GetTypeInfo().Assembly.GetManifestResourceStream($"ralsaLio.Resources.Xsd.{Path.GetFileName(absoluteUri.LocalPath)}");
            }
        }
    }
}
