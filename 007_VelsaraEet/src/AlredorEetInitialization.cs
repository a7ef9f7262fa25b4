using Velsara.Common.Util;
using Velsara.Eet.Net;
using Velsara.Eet.Security;
using Velsara.Eet.Serialization;

namespace Velsara.Eet {
	/// <summary>
	/// Registers the platform-independent EET services; the certificate provider comes from the
	/// platform's own initialization.
	/// </summary>
	public static class AlredorEetInitialization {
		public static void RegisterTypesToDependencyInjectionContainer() {
			// A new instance on every Resolve, so each client keeps its own signer state.
			AlredorDependencyContainerProvider.Container.RegisterType<IRequestSender, HttpRequestSender>();
			AlredorDependencyContainerProvider.Container.RegisterType<ISigner, CertificateSigner>();
			AlredorDependencyContainerProvider.Container.RegisterType<IEetXmlValidator, EetXmlValidator>();
		}
	}
}
