// Stands in for Velsara.Eet.Droid's Android KeyChain certificate provider: the certificate with
// its private key is read from a PKCS#12 (.p12/.pfx) file named by the alias.
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Velsara.Eet.Models;
using Velsara.Eet.Security;

namespace Velsara.Eet.Droid.Security
{
    public class Pkcs12CertificateProvider : ICertificateProvider
    {
        internal static string CertificateFolder;
        internal static string CertificatePassword;

        private string certificateAlias;
        private X509Certificate2 certificate;

        /// <summary>
        /// False when the file is missing or holds no private key; a wrong password throws.
        /// </summary>
        public Task<bool> Init(string certificateAlias)
        {
            string path = Path.Combine(CertificateFolder, certificateAlias);
            if (!File.Exists(path))
            {
                return Task.FromResult(false);
            }

            this.certificateAlias = certificateAlias;
            certificate = new X509Certificate2(path, CertificatePassword);
            return Task.FromResult(certificate.HasPrivateKey);
        }

        public CertificateInfo GetCertificateInfo()
        {
            return new CertificateInfo
            {
                IsChosen = true,
                CertificateAlias = certificateAlias,
                Label = certificate.GetNameInfo(X509NameType.SimpleName, false),
                Thumbprint = certificate.Thumbprint,
                ValidFrom = certificate.NotBefore,
                ValidTo = certificate.NotAfter,
            };
        }

        public X509Certificate2 GetCertificate()
        {
            return certificate;
        }
    }
}
