using System.Xml.Linq;
using ralsaLio.Api;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Resources;
using ralsaLio.Utils;

namespace ralsaLio.ServiceBox
{
    internal class ServiceBoxServerRequest : ServerRequest
    {
        protected override string ServerUrl
        {
            get
            {
                var version = ApplicationVersion.GetVersion();

                // The address depends on the build: the Dev build uses the test server, Beta and
                // Store share production, and any other value throws. SERVICEBOX_URL points it at a
                // stand-in on this machine.
                switch (version)
                {
                    case ApplicationVersionEnum.Dev:
                        return System.Environment.GetEnvironmentVariable("SERVICEBOX_URL") ?? "http://test.servicebox.example:8089/zc/ServiceBoxWebService.asmx?Alredor-Server-Name=SiteTestRedirect";
                    case ApplicationVersionEnum.Beta:
                    case ApplicationVersionEnum.Store:
                        return System.Environment.GetEnvironmentVariable("SERVICEBOX_URL") ?? "https://www.servicebox.example/zc/ServiceBoxWebService.asmx";
                    default:
                        throw new ApplicationVersionEnumValueNotImplementedException();
                }
            }
        }

        public ServiceBoxServerRequest(XDocument xmlRequest) : base(xmlRequest)
        {
        }

        protected override void InitializeRequest()
        {
            base.InitializeRequest();

            // The SOAP 1.1 endpoint picks the operation from this header, so it has to match the
            // InsertMessage action.
            Request.Headers["SOAPAction"] = ServiceBoxXmlNames.SoapAction;
        }
    }
}
