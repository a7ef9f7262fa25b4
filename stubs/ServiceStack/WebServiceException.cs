// Stand-in for ServiceStack's WebServiceException: a reply with an error status.
using System;

namespace ServiceStack
{
    public class WebServiceException : Exception
    {
        public int StatusCode { get; set; }

        public string ResponseBody { get; set; }

        public WebServiceException(string message)
            : base(message)
        {
        }
    }
}
