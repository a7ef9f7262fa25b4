using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using EetServer;
using Velsara.Eet;
using Velsara.Eet.Clients;
using Velsara.Eet.Constants;
using Velsara.Eet.Droid;

namespace ralsaLio.Tests.Eet
{
    /// <summary>
    /// A taxpayer certificate made for the tests, kept as a PKCS#12 file, and an EET stand-in on a
    /// free port that the client is pointed at.
    /// </summary>
    internal static class EetTestEnvironment
    {
        public const string CertificateAlias = "taxpayer.p12";
        private const string CertificatePassword = "eet-test";

        public static readonly X509Certificate2 Certificate;
        private static readonly string CertificateFolder;
        private static readonly EetStandInServer Server;

        static EetTestEnvironment()
        {
            using (RSA key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=CZ00000019", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                Certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            }
            CertificateFolder = Directory.CreateTempSubdirectory("eet-tests").FullName;
            File.WriteAllBytes(Path.Combine(CertificateFolder, CertificateAlias), Certificate.Export(X509ContentType.Pkcs12, CertificatePassword));

            var portFinder = new TcpListener(IPAddress.Loopback, 0);
            portFinder.Start();
            int port = ((IPEndPoint)portFinder.LocalEndpoint).Port;
            portFinder.Stop();
            Server = new EetStandInServer(port);
            Server.Start();
            Environment.SetEnvironmentVariable("EET_SERVICE_URL", $"http://127.0.0.1:{port}/");
        }

        public static Task<EetClient> CreateClient()
        {
            AlredorEetInitialization.RegisterTypesToDependencyInjectionContainer();
            AlredorEetDroidInitialization.RegisterTypesToDependencyInjectionContainer(CertificateFolder, CertificatePassword);
            return EetClient.Create(new EetConfiguration(CertificateAlias, EetServiceEnvironment.Playground));
        }
    }
}
