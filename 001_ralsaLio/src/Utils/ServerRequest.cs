using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace ralsaLio.Utils
{
    /// <summary>
    /// Posts an XML document to a server and hands back the server's reply. Subclasses give the
    /// address and may add headers in InitializeRequest.
    /// </summary>
    public abstract class ServerRequest
    {
        protected abstract string ServerUrl { get; }

        protected XDocument XmlRequest { get; }

        protected HttpWebRequest Request { get; private set; }

        protected ServerRequest(XDocument xmlRequest)
        {
            XmlRequest = xmlRequest;
        }

        protected virtual void InitializeRequest()
        {
            Request = (HttpWebRequest)WebRequest.Create(ServerUrl);
            Request.Method = "POST";
            Request.ContentType = "text/xml; charset=utf-8";
        }

        /// <summary>
        /// An error status still returns the server's reply, for the response classes to judge; a
        /// server that cannot be reached gives null. Cancelling aborts the request.
        /// </summary>
        public async Task<WebResponse> GetResponse(CancellationToken cancellationToken)
        {
            InitializeRequest();

            using (cancellationToken.Register(() => Request.Abort()))
            {
                try
                {
                    using (var requestStream = await Request.GetRequestStreamAsync().ConfigureAwait(false))
                    {
                        XmlRequest.Save(requestStream);
                    }

                    return await Request.GetResponseAsync().ConfigureAwait(false);
                }
                catch (WebException e)
                {
                    return e.Response;
                }
            }
        }
    }
}
