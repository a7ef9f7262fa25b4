/*
 * Picks the licence-server address by the running build flavour and hands the request XML to the
 * base ServerRequest.
 */
using System.Xml.Linq;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Utils;

namespace ralsaLio.License
{
	internal class LicenseServerRequest : ServerRequest
	{
		protected override string ServerUrl
		{
			get
			{
				// The server address depends on the build flavour; Beta and Store share one
				// endpoint.
				switch (ApplicationVersion.GetVersion())
				{
					case ApplicationVersionEnum.Dev:
						return "https://premium.licence-server.example:8080/activation/licenceinfo.ashx";

					case ApplicationVersionEnum.Beta:
					case ApplicationVersionEnum.Store:
						return "https://activation.licence-server.example/licenceinfo.ashx";

					// Any other flavour throws, so a new ApplicationVersionEnum value needs a case
					// here before licence requests can run.
					default:
						throw new ApplicationVersionEnumValueNotImplementedException();
				}
			}
		}

		public LicenseServerRequest(XDocument xmlRequest) : base(xmlRequest)
		{
		}
	}
}
