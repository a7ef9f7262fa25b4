using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ralsaLio.Database.Connections;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;

namespace ralsaLio.Tests.Jobs.SettingsArea
{
    /// <summary>
    /// The settings page of a company unit through the phone's stand-in: values edited in its tabs,
    /// saved, and read back by the next start of the app; the save's PIN check; the EET
    /// certificate chosen from the data folder with its validity check.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void ValuesSavedInTheTabsAreReadBackAfterARestart()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                var screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Settings,
                    "tap " + Strings.Eet, "type #1 11", "type #2 POS-7", "type #3 5",
                    "tap " + Strings.Documents, "tap switch #1", "pick #3 " + Strings.NameForLowVatRateItem,
                    "tap " + Strings.SettingsSecurity, "type #1 1234", "type #2 1234",
                    "tap " + Strings.Backup, "tap switch #2", "tap " + Strings.Save);

                Assert.Contains(Strings.SettingsWasSaved, screens[15]);

                screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Settings, "tap " + Strings.Eet, "tap " + Strings.Documents);

                Assert.Contains("entry #1: \"11\"", screens[3]);
                Assert.Contains("entry #2: \"POS-7\"", screens[3]);
                Assert.Contains("entry #3: \"5\"", screens[3]);
                Assert.Contains("picker #3: " + Strings.NameForLowVatRateItem, screens[4]);
                Assert.Equal(11, Setting<int>(data.Path, "EetBusinessPremisesId"));
                Assert.Equal("POS-7", Setting<string>(data.Path, "EetCashRegisterId"));
                Assert.True(Setting<bool>(data.Path, "IsDocumentItemsGrouped"));
                Assert.Equal(2, Setting<int>(data.Path, "DefaultVatRate"));
                Assert.Equal("1234", Setting<string>(data.Path, "Pin"));
                Assert.True(Setting<bool>(data.Path, "DeleteBackups"));
            }
        }

        [Fact]
        public void PinThatDiffersFromItsConfirmationIsNotSaved()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                var screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Settings,
                    "tap " + Strings.SettingsSecurity, "type #1 1234", "type #2 4321", "tap " + Strings.Save);

                Assert.Contains(Strings.ChangesCanNotBeSaved, screens[6]);
                Assert.Contains(Strings.PinDoesNotMatch, screens[6]);
                Assert.Null(Setting<string>(data.Path, "Pin"));
            }
        }

        /// <summary>
        /// A certificate valid for a year shows its end; one that ends in a few days is taken with
        /// a warning and the link to a valid one.
        /// </summary>
        [Theory]
        [InlineData(365, false)]
        [InlineData(5, true)]
        public void EetCertificateFromTheDataFolderIsCheckedForValidity(int validDays, bool warned)
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                DateTime validTo = WriteCertificate(Path.Combine(data.Path, "certificates", "firma.p12"), validDays);

                var screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Settings, "tap " + Strings.Eet,
                    "tap eet_choose_certificate.png", "tap firma.p12", warned ? "tap " + Strings.Ok : string.Empty, "type #1 11", "type #3 5", "tap " + Strings.Save);

                Assert.Contains("CZ87654326", screens[5]);
                Assert.Contains(validTo.ToString("d", new CultureInfo("cs-CZ")), screens[5]);
                Assert.Equal(warned, screens[5].Contains(Strings.EetCertificateValidityWillExpire.Split('{')[0]));
                Assert.Equal(warned, screens[5].Contains(Strings.InvalidCertificateLink));
                Assert.Contains(Strings.SettingsWasSaved, screens[9]);
                Assert.Equal("firma.p12", Setting<string>(data.Path, "EetCertificateAlias"));
            }
        }

        /// <summary>
        /// A column of the unit's settings row, read by its name: the settings model needs the
        /// app's container when it is made.
        /// </summary>
        private static T Setting<T>(string dataDir, string column)
        {
            using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(dataDir)))
            {
                return connection.ExecuteScalar<T>("select " + column + " from Settings");
            }
        }

        /// <summary>
        /// A taxpayer's certificate with its key, as the phone's certificate store holds it (the
        /// host opens it with an empty password).
        /// </summary>
        private static DateTime WriteCertificate(string path, int validDays)
        {
            using (RSA key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=CZ87654326", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(validDays)))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.WriteAllBytes(path, certificate.Export(X509ContentType.Pkcs12, string.Empty));
                    return certificate.NotAfter;
                }
            }
        }
    }
}
