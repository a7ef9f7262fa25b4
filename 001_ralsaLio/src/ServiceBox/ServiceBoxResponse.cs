/*
 * Wraps the web response to a ServiceBox call. It parses the response into XML at construction,
 * then reads the InsertMessage outcome into a plain result object.
 */
using System.Linq;
using System.Net;
using ralsaLio.Resources;
using ralsaLio.Utils;

namespace ralsaLio.ServiceBox
{
    internal class ServiceBoxResponse : ServerResponse
    {
        public ServiceBoxResponse(WebResponse response)
        {
            Response = response;

            // A null response means no reply arrived, so construction fails before any parsing is
            // tried.
            if (Response == null)
            {
                throw new ServiceBoxException(Strings.ServiceBoxServerNotResponding);
            }

            XmlResponse = ConvertServerResponseToXml(Response);
        }

        public ServiceBoxResult GetResult()
        {
            // Only the first InsertMessageResult anywhere in the document is used.
            var insertMessageResult = XmlResponse.Descendants(ServiceBoxXmlNames.InsertMessageResult)
                .FirstOrDefault();

            if (insertMessageResult == null)
            {
                throw new System.Exception("InsertMessageResult not found in response XML!");
            }

            // The explicit bool cast parses the element text, and Single throws unless exactly one
            // Success element exists under the result.
            var serviceBoxResult = new ServiceBoxResult
            {
                Success = (bool) insertMessageResult.Descendants(ServiceBoxXmlNames.Success).Single()
            };

            // ErrorMessage is read only on failure; on success it stays null.
            if (!serviceBoxResult.Success)
            {
                serviceBoxResult.ErrorMessage =
                    (string) insertMessageResult.Descendants(ServiceBoxXmlNames.ErrorMessage).Single();
            }

            return serviceBoxResult;
        }
    }

    public class ServiceBoxResult
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
