using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Velsara.Eet.Models;

namespace Velsara.Eet.Security {
	/// <summary>
	/// Gives the EET certificate chosen under an alias; Init must succeed before the other members
	/// are used.
	/// </summary>
	public interface ICertificateProvider {
		Task<bool> Init(string certificateAlias);
		CertificateInfo GetCertificateInfo();
		X509Certificate2 GetCertificate();
	}
}
