/*
 * Holds a client's certificate alias and target EET environment, plus a localized display name for
 * that environment.
 */
using Velsara.Eet.Constants;
using Velsara.Eet.Resources;

namespace Velsara.Eet.Clients {
	public class EetConfiguration {
		public string CertificateAlias { get; set; }
		public EetServiceEnvironment Environment { get; set; }
		public string EnvironmentName { get; set; }

		public EetConfiguration(string certificateAlias, EetServiceEnvironment eetEnvironment) {
			CertificateAlias = certificateAlias;
			Environment = eetEnvironment;
			// The name is computed once here, so setting Environment later does not update it;
			// values other than the two known ones get the unknown-environment text.
			EnvironmentName = GetNameOfEnvironment(Environment);
		}

		private string GetNameOfEnvironment(EetServiceEnvironment environment) {
			switch (environment) {
				case EetServiceEnvironment.Playground: return Strings.PlaygroundEnvironment;
				case EetServiceEnvironment.Production: return Strings.ProductionEnvironment;
				default: return Strings.UnknownEnvironment;
			}
		}
	}
}
