/*
 * Central table of the SOAP namespaces, the action header value and the element names. The same
 * names are used to build ServiceBox requests and to read their responses.
 */
using System.Xml.Linq;

namespace ralsaLio.ServiceBox
{
    internal class ServiceBoxXmlNames
    {
        /// <summary>
        /// The namespace and envelope members are expression-bodied and re-evaluated on every
        /// access, while the element names further down are static fields set once.
        /// </summary>
        internal static XNamespace XsiNamespace => "http://www.w3.org/2001/XMLSchema-instance";
        internal static XNamespace XsdNamespace => "http://www.w3.org/2001/XMLSchema";
        internal static XNamespace SoapNamespace => "http://schemas.xmlsoap.org/soap/envelope/";
        internal static XNamespace ServiceBoxNamespace => "http://servicebox.example/zc/ServiceBox";

        /// <summary>
        /// Sent as the SOAPAction header of each request.
        /// </summary>
        internal static string SoapAction => "http://servicebox.example/zc/ServiceBox/InsertMessage";

        internal static XName Envelope => SoapNamespace + "Envelope";
        internal static XName Body => SoapNamespace + "Body";
        /// <summary>
        /// Every name from here on is qualified with the ServiceBox namespace, so lookups such as
        /// Descendants match only elements in that namespace.
        /// </summary>
        internal static XName InsertMessage = ServiceBoxNamespace + "InsertMessage";
        internal static XName ServiceBoxForm = ServiceBoxNamespace + "ServiceBoxForm";
        internal static XName UserId = ServiceBoxNamespace + "UserId";
        internal static XName Email = ServiceBoxNamespace + "Email";
        internal static XName Name = ServiceBoxNamespace + "Name";
        internal static XName Company = ServiceBoxNamespace + "Company";
        internal static XName Address = ServiceBoxNamespace + "Address";
        internal static XName Subject = ServiceBoxNamespace + "Subject";
        internal static XName Message = ServiceBoxNamespace + "Message";
        internal static XName ServiceBoxFiles = ServiceBoxNamespace + "ServiceBoxFiles";
        internal static XName ServiceBoxFile = ServiceBoxNamespace + "ServiceBoxFile";
        /// <summary>
        /// FileName is the same XName as Name; which one is meant depends only on the parent
        /// element it appears under.
        /// </summary>
        internal static XName FileName = ServiceBoxNamespace + "Name";
        internal static XName Content = ServiceBoxNamespace + "Content";
        internal static XName RequestVersion = ServiceBoxNamespace + "RequestVersion";
        internal static XName InsertMessageResult = ServiceBoxNamespace + "InsertMessageResult";
        internal static XName Success = ServiceBoxNamespace + "Success";
        internal static XName ErrorMessage = ServiceBoxNamespace + "ErrorMessage";
    }
}
