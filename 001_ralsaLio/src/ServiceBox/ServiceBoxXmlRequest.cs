/*
 * Builds the request as an XDocument. It holds a declaration and an Envelope with xsi, xsd and
 * soap prefixes, then a Body and an InsertMessage element. InsertMessage contains the form fields,
 * the optional files and the request version. ServiceBoxService creates it from the data container
 * after attaching the zip.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ralsaLio.ServiceBox
{
    internal class ServiceBoxXmlRequest : XDocument
    {
        #region Constants

        private const string RequestVersion = "1.0";

        #endregion

        #region Constructor

        internal ServiceBoxXmlRequest(ServiceBoxDataContainer data)
        {
            // RequestVersion is used both as the XML declaration version and as the content of the
            // request version element.
            Declaration = new XDeclaration(RequestVersion, "utf-8", "true");
            Add(new XElement(ServiceBoxXmlNames.Envelope,
                new XAttribute(XNamespace.Xmlns + "xsi", ServiceBoxXmlNames.XsiNamespace),
                new XAttribute(XNamespace.Xmlns + "xsd", ServiceBoxXmlNames.XsdNamespace),
                new XAttribute(XNamespace.Xmlns + "soap", ServiceBoxXmlNames.SoapNamespace),
                new XElement(ServiceBoxXmlNames.Body,
                    new XElement(ServiceBoxXmlNames.InsertMessage,
                        new XAttribute("xmlns", ServiceBoxXmlNames.ServiceBoxNamespace),
                        GetServiceBoxFormElement(data),
                        GetServiceBoxFilesElement(data.Files),
                        GetRequestVersionElement()))));
        }

        #endregion

        #region Methods

        private XElement GetServiceBoxFormElement(ServiceBoxDataContainer data)
        {
            // Each form field becomes one child element in fixed order, and a null value gives an
            // empty element.
            return new XElement(ServiceBoxXmlNames.ServiceBoxForm,
                new XElement(ServiceBoxXmlNames.UserId, data.UserId),
                new XElement(ServiceBoxXmlNames.Email, data.Email),
                new XElement(ServiceBoxXmlNames.Name, data.Name),
                new XElement(ServiceBoxXmlNames.Company, data.Company),
                new XElement(ServiceBoxXmlNames.Address, data.Address),
                new XElement(ServiceBoxXmlNames.Subject, data.Subject),
                new XElement(ServiceBoxXmlNames.Message, data.Message));
        }

        private XElement GetServiceBoxFilesElement(List<ServiceBoxFile> files)
        {
            // Returning null leaves out the files element entirely, because LINQ to XML ignores
            // null content.
            if (files == null || !files.Any())
            {
                return null;
            }

            return new XElement(ServiceBoxXmlNames.ServiceBoxFiles,
                    GetServiceBoxFileElements(files));
        }

        private List<XElement> GetServiceBoxFileElements(List<ServiceBoxFile> files)
        {
            List<XElement> elements = new List<XElement>();
            foreach (var file in files)
            {
                // Each file becomes one element holding its name and its Base64 content, in list
                // order.
                var element = new XElement(ServiceBoxXmlNames.ServiceBoxFile,
                    new XElement(ServiceBoxXmlNames.FileName, file.Name),
                    new XElement(ServiceBoxXmlNames.Content, file.Base64Content));
                elements.Add(element);
            }
            return elements;
        }

        private XElement GetRequestVersionElement()
        {
            return new XElement(ServiceBoxXmlNames.RequestVersion, RequestVersion);
        }

        #endregion
    }
}
