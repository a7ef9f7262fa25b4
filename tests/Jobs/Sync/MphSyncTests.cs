using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using AccountingApi;
using Host.Platform;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;

namespace ralsaLio.Tests.Jobs.Sync
{
    /// <summary>
    /// Synchronisation with the online accounting ("Mph" in the code) through the accounting API
    /// stand-in started by the test, which the app reaches at its custom API address: the login,
    /// company and device on InitPage, the login page of the next start, the synchronisation and
    /// the logout.
    /// </summary>
    public class MphSyncTests
    {
        [Fact]
        public void OnlineAccountingUnitLogsInSynchronisesAndLogsOut()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            using (var api = new StandIn(data.Path))
            {
                var screens = HostRun.Run(data.Path, NewUnit("Heslo123").Append("tap " + Strings.Close).ToArray());

                Assert.Contains(Strings.ImportSuccess, screens[5]);
                Assert.Contains("(CashBoxPage)", screens[6]);
                Assert.Equal(new[] { "CHL01", "KAV01", "ROH01" }, SyncFixture.All<StockItem>(data.Path).Select(i => i.Code).OrderBy(c => c));
                Assert.Equal(2, SyncFixture.All<BusinessPartner>(data.Path).Count);
                Assert.NotNull(api.Company.Data["AssignedDevice"]);

                api.AddPartner("Kavárna Nová s.r.o.");
                screens = HostRun.Run(data.Path, "type entryPasswordLoginPage Heslo123", "tap " + Strings.SignIn, "tap menu", "tap " + Strings.Synchronization,
                    "tap " + Strings.SynchronizationWithMPohoda, "tap " + Strings.Close, "tap menu", "tap " + Strings.AddressBook, "tap menu", "tap " + Strings.Logout);

                Assert.Contains("(LoginPage)", screens[0]);
                Assert.Contains(Strings.ImportSuccess, screens[5]);
                Assert.Contains("Kavárna Nová s.r.o.", screens[8]);
                Assert.Contains("(LoginPage)", screens[10]);
                Assert.Equal(3, SyncFixture.All<BusinessPartner>(data.Path).Count);
            }
        }

        /// <summary>
        /// The register was released in the online accounting while the unit numbers receipts on
        /// the device; signing in on the next start assigns this device again.
        /// </summary>
        [Fact]
        public void ReleasedDeviceWithAnOfflineSeriesIsAssignedAgainAtSignIn()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            using (var api = new StandIn(data.Path))
            {
                api.Company.Live("numericalserie").First().Data["IsOnline"] = false;
                HostRun.Run(data.Path, NewUnit("Heslo123").Append("tap " + Strings.Close).ToArray());
                api.Company.Data["AssignedDevice"] = null;

                var screens = HostRun.Run(data.Path, "type entryPasswordLoginPage Heslo123", "tap " + Strings.SignIn);

                Assert.Contains("(CashBoxPage)", screens[2]);
                Assert.NotNull(api.Company.Data["AssignedDevice"]);
            }
        }

        [Fact]
        public void WrongPasswordCreatesNoUnit()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            using (new StandIn(data.Path))
            {
                var screens = HostRun.Run(data.Path, NewUnit("Spatne99"));

                Assert.Contains("Uživatel neexistuje nebo je chybné heslo.", screens[5]);
                using (var global = new DatabaseConnection(Path.Combine(data.Path, "mk_global.sqlite")))
                {
                    Assert.Equal(0, global.ExecuteScalar<int>("select count(*) from CompanyUnit"));
                }
            }
        }

        /// <summary>
        /// InitPage: the online accounting form with the stand-in's user; its only company is taken
        /// at once.
        /// </summary>
        private static string[] NewUnit(string password)
        {
            return new[]
            {
                "pick SyncTypePicker " + Strings.Mph, "tap " + Strings.Continue, "type MphUserNameEntry pokladna@example.cz",
                "type MphPasswordEntry " + password, "tap " + Strings.Continue
            };
        }

        /// <summary>
        /// The stand-in with its built-in seed on a free port, and the app's properties that point
        /// it there (as the login page's hidden setting stores them).
        /// </summary>
        private sealed class StandIn : IDisposable
        {
            private readonly ApiStore store;
            private readonly AccountingApiServer server;

            public StandIn(string dataDir)
            {
                using (var seed = new StreamReader(typeof(ApiStore).Assembly.GetManifestResourceStream("AccountingApi.default-seed.json")))
                {
                    store = ApiStore.Load(seed.ReadToEnd(), DateTimeOffset.Now);
                }

                int port = CompanyUnitFixture.FreePort();
                server = new AccountingApiServer(port, store);
                server.Start();
                new PropertiesDeserializer(Path.Combine(dataDir, ".isolated-storage")).SerializePropertiesAsync(new Dictionary<string, object>
                {
                    ["IsCustomApiUrlUsed"] = true,
                    ["CustomApiUrl"] = "http://127.0.0.1:" + port
                }).Wait();
            }

            public StoredCompany Company => store.Companies.Single();

            /// <summary>
            /// A partner saved in the online accounting after the unit's last synchronisation.
            /// </summary>
            public void AddPartner(string companyName)
            {
                JsonObject partner = Company.Live("businesspartner").First().Data.DeepClone().AsObject();
                partner["Guid"] = Guid.NewGuid().ToString();
                partner["CompanyName"] = companyName;
                Company.Save("businesspartner", partner, DateTimeOffset.Now);
            }

            public void Dispose()
            {
                server.Dispose();
            }
        }
    }
}
