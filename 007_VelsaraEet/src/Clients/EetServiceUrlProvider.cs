using Velsara.Eet.Constants;
using System;

namespace Velsara.Eet.Clients {
	public static class EetServiceUrlProvider {
		public const string EetPlaygroundHostName = "pg.eet.cz";
		private const string EetPlaygroundUrl = "https://pg.eet.cz/eet/services/EETServiceSOAP/v3";

		public const string EetProductionHostName = "prod.eet.cz";
		private const string EetProductionUrl = "https://prod.eet.cz/eet/services/EETServiceSOAP/v3";

		/// <summary>
		/// When set, this environment variable's URL is used for every environment (an EET
		/// service stand-in on this machine).
		/// </summary>
		public const string ServiceUrlVariableName = "EET_SERVICE_URL";

		/// <summary>
		/// Throws for any value other than Playground or Production.
		/// </summary>
		public static string GetUrl(EetServiceEnvironment environmentType) {
			string serviceUrl = Environment.GetEnvironmentVariable(ServiceUrlVariableName);
			if (!string.IsNullOrEmpty(serviceUrl))
				return serviceUrl;
			switch (environmentType) {
				case EetServiceEnvironment.Playground:
					return EetPlaygroundUrl;
				case EetServiceEnvironment.Production:
					return EetProductionUrl;
			}
			throw new Exception("Unsupported EET service environment");
		}
	}
}
