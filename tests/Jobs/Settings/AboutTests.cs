using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using AccountingApi;
using Host.Platform;
using ralsaLio.Api;
using ralsaLio.Database.Connections;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;

namespace ralsaLio.Tests.Jobs.SettingsArea
{
    /// <summary>
    /// The about page's links and the start variant's limits page with the record counts of an
    /// online accounting unit (made through the accounting API stand-in), and the help page of
    /// the first page.
    /// </summary>
    public class AboutTests
    {
        /// <summary>
        /// Ten commands sign in with the start variant, tap Close, and open About, the manual and
        /// the limits, so screens[8], [9] and [10] follow the last three.
        /// </summary>
        [Fact]
        public void AboutOpensItsLinksAndTheLimitsWithTheRecordCounts()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            using (StartAccountingApi(data.Path))
            {
                var screens = HostRun.Run(data.Path, "pick SyncTypePicker " + Strings.Mph, "tap " + Strings.Continue,
                    "type MphUserNameEntry pokladna@example.cz", "type MphPasswordEntry Heslo123", "tap " + Strings.Continue, "tap " + Strings.Close,
                    "tap menu", "tap " + Strings.About, "tap " + Strings.OnlineManual, "tap " + Strings.MphStartLimits);

                Assert.Contains("(AboutPage)", screens[8]);
                Assert.Contains("[browser] https://", screens[9]);
                Assert.Contains("(LimitsPage)", screens[10]);
                Assert.Contains(Strings.LimitsNotExceeded, screens[10]);
                using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(data.Path)))
                {
                    int current = connection.ExecuteScalar<int>("select CurrentCount from AgendaRecordCount where AgendaType = ?", (int)RecordCountAgendaType.BusinessPartner);
                    int max = connection.ExecuteScalar<int>("select MaxCount from AgendaRecordCount where AgendaType = ?", (int)RecordCountAgendaType.BusinessPartner);
                    Assert.Equal(2, current);
                    // The limits page must show the address book, its maximum and what is left,
                    // each on its own line. With 2 partners stored, the remainder is max - 2.
                    Assert.Contains(string.Join(Environment.NewLine, Strings.AddressBook, max, max - current), screens[10]);
                }
            }
        }

        [Fact]
        public void FirstPageOpensTheHelp()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            {
                var screens = HostRun.Run(data.Path, "tap " + Strings.Help, "back");

                Assert.Contains("(HelpPage)", screens[1]);
                Assert.Contains(Strings.PackageSyncTypeHeadline, screens[1]);
                Assert.Contains(Strings.MServerSyncTypeHeadline, screens[1]);
                Assert.Contains("(InitPage)", screens[2]);
            }
        }

        /// <summary>
        /// The stand-in with its built-in seed (one user, one company of the start variant) on a
        /// free port, and the app's properties that point it there.
        /// </summary>
        private static IDisposable StartAccountingApi(string dataDir)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var seed = new StreamReader(typeof(ApiStore).Assembly.GetManifestResourceStream("AccountingApi.default-seed.json")))
            {
                var server = new AccountingApiServer(port, ApiStore.Load(seed.ReadToEnd(), DateTimeOffset.Now));
                server.Start();
                // The custom API URL is written into the app's stored properties, and Wait blocks
                // until the write ends, before any host run starts.
                new PropertiesDeserializer(Path.Combine(dataDir, ".isolated-storage")).SerializePropertiesAsync(new Dictionary<string, object>
                {
                    ["IsCustomApiUrlUsed"] = true,
                    ["CustomApiUrl"] = "http://127.0.0.1:" + port
                }).Wait();
                // Returned as IDisposable so that the test's using disposes the server.
                return server;
            }
        }
    }
}
