using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MServer;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Xunit;

namespace ralsaLio.Tests.Jobs.Sync
{
    /// <summary>
    /// Synchronisation with the accounting server on the customer's network (the mServer stand-in
    /// and its built-in register, started by the test): a unit connects from InitPage, then all
    /// data or only the changed stock items are synchronised from the synchronisation page.
    /// </summary>
    public class MServerSyncTests
    {
        [Fact]
        public void ServerUnitSendsItsSaleVouchersAndTakesTheServerStock()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            using (var server = new StandIn(data.Path))
            {
                var screens = HostRun.Run(data.Path, server.NewUnit("heslo"));

                Assert.Contains("(BackupPage)", screens[12]);
                Assert.Equal(new[] { ("KAVA", 15m), ("MLEKO", 40m), ("ROHLIK", 120m) }, SyncFixture.All<StockItem>(data.Path).OrderBy(i => i.Code).Select(i => (i.Code, i.Quantity)));

                CompanyUnitFixture.StoreLicenceCheck(data.Path, DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
                var saleVoucherId = SyncFixture.InsertSaleVoucher(data.Path, "PR260001", 1, 10m);
                screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Synchronization, "tap " + Strings.SynchronizeAllData, "tap " + Strings.Close, "tap menu", "tap " + Strings.Stocks);

                Assert.Contains(Strings.SynchronizationWithMServerSuccessful, screens[3]);
                Assert.Contains("Rohlík tukový | 110,0000 ks | ROHLIK", screens[6]);
                var received = Directory.GetFiles(Path.Combine(server.Folder, "received", "prodejka")).Single();
                // Sent in the code page the request names, so the server reads the item's name.
                Assert.Contains(saleVoucherId.ToString(), File.ReadAllText(received));
                Assert.Contains("Rohlík tukový", File.ReadAllText(received));
                Assert.Equal(SyncStatusEnum.SynchronizedAndConfirmed, SyncFixture.DocumentStatus(data.Path, saleVoucherId));
            }
        }

        [Fact]
        public void WrongServerPasswordCreatesNoUnit()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            using (var server = new StandIn(data.Path))
            {
                var screens = HostRun.Run(data.Path, server.NewUnit("spatne").Take(10).ToArray());

                Assert.Contains(Strings.UserNotFound, screens[10]);
                using (var global = new DatabaseConnection(Path.Combine(data.Path, "mk_global.sqlite")))
                {
                    Assert.Equal(0, global.ExecuteScalar<int>("select count(*) from CompanyUnit"));
                }
            }
        }

        /// <summary>
        /// Another cash box sells rolls; the changes since the last synchronisation bring only the
        /// rolls, so the counts this unit changed for the other items stay as they are.
        /// </summary>
        [Fact]
        public void DifferentialSynchronisationBringsOnlyTheChangedStockItems()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            using (var server = new StandIn(data.Path))
            {
                var screens = HostRun.Run(data.Path, server.NewUnit("heslo"));
                Assert.Contains("(BackupPage)", screens[12]);
                CompanyUnitFixture.StoreLicenceCheck(data.Path, DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
                using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(data.Path)))
                {
                    connection.Execute("update StockItem set Quantity = ?", 7m);
                }

                server.SellOnAnotherCashBox(stockItemId: 1, quantity: 5m);
                screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Synchronization, "tap " + Strings.SynchronizeStockItemsSinceLastSynchronization, "tap " + Strings.Close);

                Assert.Contains(Strings.SynchronizationWithMServerSuccessful, screens[3]);
                Assert.Equal(new[] { ("KAVA", 7m), ("MLEKO", 7m), ("ROHLIK", 115m) }, SyncFixture.All<StockItem>(data.Path).OrderBy(i => i.Code).Select(i => (i.Code, i.Quantity)));
            }
        }

        /// <summary>
        /// The stand-in with user "kasa" and password "heslo" on a free port; what it is sent is
        /// kept in a folder of the data folder.
        /// </summary>
        private sealed class StandIn : IDisposable
        {
            private readonly AccountingRegister register;
            private readonly MServerStandInServer server;
            private readonly int port = CompanyUnitFixture.FreePort();

            public StandIn(string dataDir)
            {
                Folder = Path.Combine(dataDir, "mserver");
                register = new AccountingRegister(Folder);
                server = new MServerStandInServer(port, "kasa", "heslo", register);
                server.Start();
            }

            public string Folder { get; }

            /// <summary>
            /// InitPage: the server form for cash box "Pokladna 1" of the register's company, then
            /// past the licence dialog and the result page.
            /// </summary>
            public string[] NewUnit(string password)
            {
                return new[]
                {
                    "pick SyncTypePicker " + Strings.MServer, "tap " + Strings.Continue, "type MserverCustomerIdEntry 12345",
                    "type IdentificationNumberEntry " + BuiltInRegister.CompanyIco, "type CashBoxNameEntry Pokladna 1",
                    "type ServerAddressEntry http://127.0.0.1", "type ServerPortEntry " + port, "type ServerUserNameEntry kasa",
                    "type ServerPasswordEntry " + password, "tap " + Strings.Continue, "tap " + Strings.Ok, "tap " + Strings.Close
                };
            }

            /// <summary>
            /// An issue slip of another cash box, as it reaches the register.
            /// </summary>
            public void SellOnAnotherCashBox(int stockItemId, decimal quantity)
            {
                XNamespace vyd = XmlNamespace.VydNamespace;
                XNamespace typ = XmlNamespace.TypNamespace;
                register.Answer(new XDocument(new XElement(CommonXmlName.DatDataPack, new XAttribute("version", "2.0"), new XAttribute("id", "001"),
                    new XElement(CommonXmlName.DatDataPackItem, new XAttribute("version", "2.0"), new XAttribute("id", Guid.NewGuid()),
                        new XElement(vyd + "vydejka", new XAttribute("version", "2.0"),
                            new XElement(vyd + "vydejkaHeader", new XElement(vyd + "number", new XElement(typ + "numberRequested", "VY260001"))),
                            new XElement(vyd + "vydejkaDetail",
                                new XElement(vyd + "vydejkaItem",
                                    new XElement(vyd + "quantity", quantity),
                                    new XElement(vyd + "stockItem", new XElement(typ + "stockItem", new XElement(typ + "id", stockItemId))))))))));
            }

            public void Dispose()
            {
                server.Dispose();
            }
        }
    }
}
