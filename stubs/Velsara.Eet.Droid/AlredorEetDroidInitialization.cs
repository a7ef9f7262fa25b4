// Stands in for Velsara.Eet.Droid's AlredorEetDroidInitialization, which registered the Android
// KeyChain certificate provider; here the certificate is read from a PKCS#12 file.
using Velsara.Common.Util;
using Velsara.Eet.Droid.Security;
using Velsara.Eet.Security;

namespace Velsara.Eet.Droid
{
    public static class AlredorEetDroidInitialization
    {
        /// <summary>
        /// A certificate alias is the name of a .p12/.pfx file in <paramref name="certificateFolder"/>,
        /// opened with <paramref name="certificatePassword"/>.
        /// </summary>
        public static void RegisterTypesToDependencyInjectionContainer(string certificateFolder, string certificatePassword)
        {
            Pkcs12CertificateProvider.CertificateFolder = certificateFolder;
            Pkcs12CertificateProvider.CertificatePassword = certificatePassword;
            AlredorDependencyContainerProvider.Container.RegisterType<ICertificateProvider, Pkcs12CertificateProvider>();
        }
    }
}
