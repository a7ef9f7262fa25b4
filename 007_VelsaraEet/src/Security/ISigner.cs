using System.Threading.Tasks;

namespace Velsara.Eet.Security {
	/// <summary>
	/// Signs data with RSA-SHA256 (PKCS#1 v1.5) using the private key of the provider's
	/// certificate.
	/// </summary>
	public interface ISigner {
		Task Init(ICertificateProvider certificateProvider);
		byte[] Sign(byte[] data);
	}
}
