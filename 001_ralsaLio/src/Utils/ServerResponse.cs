using System.Net;
using System.Xml.Linq;

namespace ralsaLio.Utils
{
    /// <summary>
    /// A server's reply and its XML body; subclasses check the reply and read their results from
    /// the XML.
    /// </summary>
    public abstract class ServerResponse
    {
        protected WebResponse Response { get; set; }

        protected XDocument XmlResponse { get; set; }

        protected XDocument ConvertServerResponseToXml(WebResponse response)
        {
            using (var responseStream = response.GetResponseStream())
            {
                return XDocument.Load(responseStream);
            }
        }
    }
}
