/*
 * Builds the SOAP envelope for a service box message on the XDocument itself. The body holds the
 * form fields, the file elements supplied by the subclass and the request version, in that order.
 * Initialize adds the root element, so calling it a second time on the same instance throws,
 * because an XDocument takes only one root.
 */
using ralsaLio.ServiceBox.Data;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ralsaLio.ServiceBox.XmlRequest
{
    public abstract class ServiceBoxXmlRequestBase<TData> : XDocument
        where TData : ServiceBoxDataContainerBase
    {
        private const string RequestVersion = "1.0";

        protected abstract IEnumerable<XElement> GetServiceBoxFileElements(TData data);

        public void Initialize(TData data)
        {
            // RequestVersion serves as both the XML declaration version and the value of the
            // request version element, so changing it changes both.
            Declaration =
                new XDeclaration(RequestVersion, "utf-8", "true");

            Add(new XElement(ServiceBoxXmlNames.Envelope,
                new XAttribute(XNamespace.Xmlns + "xsi", ServiceBoxXmlNames.XsiNamespace),
                new XAttribute(XNamespace.Xmlns + "xsd", ServiceBoxXmlNames.XsdNamespace),
                new XAttribute(XNamespace.Xmlns + "soap", ServiceBoxXmlNames.SoapNamespace),
                new XElement(ServiceBoxXmlNames.Body,
                    new XElement(ServiceBoxXmlNames.InsertMessage,
                        new XAttribute("xmlns", ServiceBoxXmlNames.ServiceBoxNamespace),
                        GetServiceBoxFormElement(data),
                        GetServiceBoxFilesElement(data),
                        GetRequestVersionElement()))));
        }

        /// <summary>
        /// If the subclass yields no elements, this produces an empty files element and does not
        /// omit it.
        /// </summary>
        private XElement GetServiceBoxFilesElement(TData data)
        {
            return new XElement(ServiceBoxXmlNames.ServiceBoxFiles,
                GetServiceBoxFileElements(data));
        }

        private XElement GetServiceBoxFormElement(TData data)
        {
            return new XElement(ServiceBoxXmlNames.ServiceBoxForm,
                new XElement(ServiceBoxXmlNames.UserId, data.UserId),
                new XElement(ServiceBoxXmlNames.Email, data.Email),
                new XElement(ServiceBoxXmlNames.Name, data.Name),
                new XElement(ServiceBoxXmlNames.Company, data.CompanyName),
                new XElement(ServiceBoxXmlNames.Address, data.Address),
                new XElement(ServiceBoxXmlNames.Subject, data.Subject),
                new XElement(ServiceBoxXmlNames.Message, data.Message));
        }

        private XElement GetRequestVersionElement()
        {
            return new XElement(ServiceBoxXmlNames.RequestVersion, RequestVersion);
        }
    }
}
