using Velsara.Eet.Constants;
using System;

namespace Velsara.Eet.Clients {
	public static class EetServiceUrlProvider {
		public const string EetPlaygroundHostName = "pg.eet.cz";
		private const string EetPlaygroundUrl = "https://pg.eet.cz/eet/services/EETServiceSOAP/v3";

		public const string EetProductionHostName = "prod.eet.cz";
		private const string EetProductionUrl = "https://prod.eet.cz/eet/services/EETServiceSOAP/v3";

		/// <summary>
		/// Throws for any value other than Playground or Production. EET_SERVICE_URL points it at a
		/// stand-in on this machine.
		/// </summary>
		public static string GetUrl(EetServiceEnvironment environmentType) {
			switch (environmentType) {
				case EetServiceEnvironment.Playground:
					return Environment.GetEnvironmentVariable("EET_SERVICE_URL") ?? EetPlaygroundUrl;
				case EetServiceEnvironment.Production:
					return Environment.GetEnvironmentVariable("EET_SERVICE_URL") ?? EetProductionUrl;
			}
			throw new Exception("Unsupported EET service environment");
		}
	}
}
