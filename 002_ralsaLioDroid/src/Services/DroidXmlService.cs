/*
 * Validates XML documents against an XSD embedded as a resource in the assembly that holds
 * IXmlService. The schema set is built and compiled on first use and then kept for later calls.
 * Each Validate resets IsValid and ValidationErrors, collects error-severity messages through the
 * callback and returns the joined text, which is empty for a valid document. The nested resolver
 * maps any schema that the XSD refers to onto an embedded resource with the same file name.
 */
using ralsaLio.Services;

using Velsara.Common.Util;

using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace ralsaLio.Droid.Services
{
    public class DroidXmlService : IXmlService
    {
        private XmlSchemaSet SchemaSet
        {
            get;
            set;
        }

        /// <summary>
        /// Return true if the instance document is valid
        /// </summary>
        public bool IsValid
        {
            get;
            set;
        }

        /// <summary>
        /// errors description if the document is invalid
        /// </summary>
        public string ValidationErrors
        {
            get;
            set;
        }

        public string Validate(XDocument document)
        {
            EnsureInitialized();
            document.Validate(SchemaSet, ValidationCallBack);
            // Returns the collected text; an empty string means no error was reported, since
            // warnings are ignored.
            return ValidationErrors;
        }

        private void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            if (args.Severity == XmlSeverityType.Error)
            {
                IsValid = false;
                // Each error adds one line, so errors A and B give "A", a newline, "B" and a
                // trailing newline.
                ValidationErrors = ValidationErrors + args.Message + Environment.NewLine;
            }
        }

        private void EnsureInitialized()
        {
            // The state is reset on every call so results from an earlier document do not carry
            // into this one.
            IsValid = true;
            ValidationErrors = string.Empty;
            if (SchemaSet == null)
            {
                Initilize();
            }
        }

        private void Initilize()
        {
            SchemaSet = new XmlSchemaSet();
            SchemaSet.XmlResolver = new ResourceXsdResolver();
            // Each pair maps the schema's target namespace to the manifest resource name that
            // holds its XSD.
            foreach (Tuple<string, string> fileToResource in Enumerables.Create(
                Tuple.Create("http://www.velsara.cz/schema/version_2/data.xsd", "ralsaLio.Resources.Xsd.data.xsd")))
            {
                using (Stream resourceStream = typeof(IXmlService).GetTypeInfo().Assembly.GetManifestResourceStream(fileToResource.Item2))
                using (XmlTextReader xmlReader = new XmlTextReader(resourceStream))
                {
                    SchemaSet.Add(fileToResource.Item1, xmlReader);
                }
            }

            SchemaSet.Compile();
        }

        /// <summary>
        /// Provides a custom XmlResolver for finding xsd files stored in an embedded resource.
        /// </summary>
        private class ResourceXsdResolver : XmlUrlResolver
        {
            public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
            {
                string path = $"ralsaLio.Resources.Xsd.{Path.GetFileName(absoluteUri.LocalPath)}";
                return typeof(IXmlService).GetTypeInfo().Assembly.GetManifestResourceStream(path);
            }
        }
    }
}
