using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace Velsara.Eet.Security {
	/// <summary>
	/// Signs with the RSA private key that the certificate carries.
	/// </summary>
	public class CertificateSigner : ISigner {
		private RSA privateKey;

		public Task Init(ICertificateProvider certificateProvider) {
			privateKey = certificateProvider.GetCertificate().GetRSAPrivateKey();
			return Task.CompletedTask;
		}

		public byte[] Sign(byte[] data) {
			return privateKey.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
		}
	}
}
