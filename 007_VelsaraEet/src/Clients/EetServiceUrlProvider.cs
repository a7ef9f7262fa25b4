using Velsara.Eet.Constants;
using System;

namespace Velsara.Eet.Clients {
	public static class EetServiceUrlProvider {
		public const string EetPlaygroundHostName = "pg.eet.cz";
		private const string EetPlaygroundUrl = "https://pg.eet.cz/eet/services/EETServiceSOAP/v3";

		public const string EetProductionHostName = "prod.eet.cz";
		private const string EetProductionUrl = "https://prod.eet.cz/eet/services/EETServiceSOAP/v3";

		/// <summary>
		/// Throws for any value other than Playground or Production.
		/// </summary>
		public static string GetUrl(EetServiceEnvironment environmentType) {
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
