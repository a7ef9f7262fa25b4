/*
 * Holds a message format whose {0} takes the certificate alias that could not be accessed.
 */
namespace Velsara.Eet.Exceptions {
	public class EetExceptionMessages {
		public const string InaccessibleCertificate = "Application cannot access certificate with alias {0}.";
	}
}
