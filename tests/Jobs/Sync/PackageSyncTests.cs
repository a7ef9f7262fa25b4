/*
 * Builds the accounting program's encrypted packages from XML templates and runs the app through
 * InitPage and the synchronisation page against them. Package edits the coffee's count and price
 * in the stock template. When given a device Guid and a voucher id, it also adds the answer parts
 * that assign the device and confirm that voucher. NewUnitFromPackage turns a package path and
 * password into the InitPage commands. Every test then reads the results back through SyncFixture,
 * the company database or the exported package. The export must run before the answer package is
 * built, because the answer needs the device Guid read from the exported Kasa.xml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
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
    /// Synchronisation by package: a unit made from the accounting program's package, its sale
    /// vouchers exported as a package into the data folder, and the program's later package (the
    /// confirmations and the lists again) imported on the synchronisation page.
    /// </summary>
    public class PackageSyncTests
    {
        /// <summary>
        /// Every package is written with this password and the exported one is read back with it,
        /// so only this value typed at the prompt opens them.
        /// </summary>
        private const string Password = "tajne";

        /// <summary>
        /// This is the namespace of the responsePack envelope that Response and List build around
        /// every list and answer.
        /// </summary>
        private static readonly XNamespace Rsp = XmlNamespace.RspNamespace;

        [Fact]
        public void PackageUnitExportsItsDocumentsAndTakesTheLaterPackage()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            {
                // Package writes K1.ralsaLio into the data folder and returns the value that is
                // typed into the file prompt.
                var screens = HostRun.Run(data.Path, NewUnitFromPackage(Package(data.Path, "K1.ralsaLio", 50m, 45m), Password));

                // screens[9] follows the ninth and last command, the Close on the result page.
                Assert.Contains("(BackupPage)", screens[9]);
                // KAVA's 50 comes from the coffeeCount argument; CAJ and ROHLIK keep the counts in
                // the SKz.xml template.
                Assert.Equal(new[] { ("CAJ", 40m), ("KAVA", 50m), ("ROHLIK", 100m) }, SyncFixture.All<StockItem>(data.Path).OrderBy(i => i.Code).Select(i => (i.Code, i.Quantity)));
                // AD/001.xml and SkCeny.xml each hold exactly one item, so Assert.Single expects
                // one partner and one price level.
                Assert.Equal("Pekárna U Mlýna s.r.o.", Assert.Single(SyncFixture.All<BusinessPartner>(data.Path)).CompanyName);
                Assert.Equal("Prodejní cena", Assert.Single(SyncFixture.All<SellingPrice>(data.Path)).Name);
                Assert.Contains(SyncFixture.All<NumericalSeries>(data.Path), s => s.Prefix == "PR");

                CompanyUnitFixture.StoreLicenceCheck(data.Path, DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
                var coffee = SyncFixture.Single<StockItem>(data.Path, i => i.Code == "KAVA");
                // The voucher line takes the coffee's PhId, not its local Id; the final assertion
                // compares the local Id.
                var saleVoucherId = SyncFixture.InsertSaleVoucher(data.Path, "PR0001", coffee.PhId, 2m);

                // The button label is the export text for a count of 1, upper-cased, so it is
                // found only while exactly one new document waits.
                screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Synchronization, "tap " + string.Format(Strings.ExportNewDocuments, 1).ToUpper(), "tap " + Strings.Ok);

                Assert.Contains(string.Format(Strings.PackageCreated, "K12PH_001.ralsaLio"), screens[3]);
                // After the export, the page offers one not-confirmed document: the voucher has
                // moved from new to sent but unconfirmed.
                Assert.Contains(string.Format(Strings.ExportNotConfirmedDocuments, 1).ToUpper(), screens[4]);
                var exported = SyncFixture.ReadPackage(Path.Combine(data.Path, "Documents", "balicky", "K12PH_001.ralsaLio"), Password);
                var voucher = exported["PH/001.xml"].Descendants(CommonXmlName.DatDataPackItem).Single();
                // The item id is the voucher's id, which the answer later confirms.
                Assert.Equal(saleVoucherId.ToString(), (string)voucher.Attribute("id"));
                Assert.Equal("PR0001", voucher.Descendants(XmlNamespace.TypNamespace + "numberRequested").Single().Value);
                // The voucher stays Synchronized until an answer confirms it.
                Assert.Equal(SyncStatusEnum.Synchronized, SyncFixture.DocumentStatus(data.Path, saleVoucherId));

                // The accounting program answers: the voucher is taken, and the coffee has been
                // counted and repriced.
                string deviceGuid = exported["Kasa.xml"].Descendants(CashBoxXmlName.RalsaLioDeviceGuid).Single().Value;
                // The answer sets the coffee to count 44 and price 49, assigns the device named in
                // the export, and confirms the voucher.
                string answer = Package(data.Path, "K1-2.ralsaLio", 44m, 49m, deviceGuid, saleVoucherId.ToString());
                screens = HostRun.Run(data.Path, "tap menu", "tap " + Strings.Synchronization, "tap " + Strings.ImportPackage.ToUpper(), "type " + answer, "tap " + Strings.Ok,
                    "tap " + Strings.Close, "tap menu", "tap " + Strings.Stocks);

                Assert.Contains("(SynchronizationResultPage)", screens[5]);
                // The answer confirmed the only sent voucher, so the not-confirmed count drops
                // from 1 to 0.
                Assert.Contains(string.Format(Strings.ExportNotConfirmedDocuments, 0).ToUpper(), screens[6]);
                Assert.Contains("Káva | 44,0000 ks | KAVA", screens[8]);
                Assert.Equal(SyncStatusEnum.SynchronizedAndConfirmed, SyncFixture.DocumentStatus(data.Path, saleVoucherId));
                // The stock item it had is updated in place, not added again.
                var updated = SyncFixture.Single<StockItem>(data.Path, i => i.Code == "KAVA");
                // The same local Id with the new count and price shows that the import updated the
                // row rather than replacing it.
                Assert.Equal((coffee.Id, 44m, 49m), (updated.Id, updated.Quantity, updated.UnitPrice));
                Assert.Equal(3, SyncFixture.All<StockItem>(data.Path).Count);
            }
        }

        /// <summary>
        /// With synchronised documents to be deleted after 30 days, the later package deletes the
        /// old voucher it confirms and keeps the one it does not confirm.
        /// </summary>
        [Fact]
        public void LaterPackageDeletesOnlyTheVouchersItConfirms()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            {
                HostRun.Run(data.Path, NewUnitFromPackage(Package(data.Path, "K1.ralsaLio", 50m, 45m), Password));
                CompanyUnitFixture.StoreLicenceCheck(data.Path, DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
                int coffee = SyncFixture.Single<StockItem>(data.Path, i => i.Code == "KAVA").PhId;
                var confirmedId = SyncFixture.InsertSaleVoucher(data.Path, "PR0001", coffee, 1m);
                var unconfirmedId = SyncFixture.InsertSaleVoucher(data.Path, "PR0002", coffee, 2m);
                using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(data.Path)))
                {
                    // Synchronised documents become deletable 30 days after their date, and the
                    // next line dates every document 40 days back, so both vouchers are past the
                    // limit.
                    connection.Execute("update Settings set DeleteSynchronizedDocuments = 1, DeleteDocumentsDayLimit = 30");
                    connection.Execute("update Document set Date = ?", DateTimeOffset.Now.AddDays(-40).UtcTicks);
                }

                // The label for a count of 2 matches because both vouchers are new.
                HostRun.Run(data.Path, "tap menu", "tap " + Strings.Synchronization, "tap " + string.Format(Strings.ExportNewDocuments, 2).ToUpper(), "tap " + Strings.Ok);
                var exported = SyncFixture.ReadPackage(Path.Combine(data.Path, "Documents", "balicky", "K12PH_001.ralsaLio"), Password);
                string deviceGuid = exported["Kasa.xml"].Descendants(CashBoxXmlName.RalsaLioDeviceGuid).Single().Value;
                // Only confirmedId gets an ok response; unconfirmedId is left out of the answer.
                string answer = Package(data.Path, "K1-2.ralsaLio", 44m, 49m, deviceGuid, confirmedId.ToString());
                HostRun.Run(data.Path, "tap menu", "tap " + Strings.Synchronization, "tap " + Strings.ImportPackage.ToUpper(), "type " + answer, "tap " + Strings.Ok, "tap " + Strings.Close);

                using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(data.Path)))
                {
                    // group_concat over the remaining rows yields just the unconfirmed id, so
                    // exactly one document is left.
                    Assert.Equal(unconfirmedId.ToString(), connection.ExecuteScalar<string>("select group_concat(Id) from Document"));
                }
                Assert.Equal(SyncStatusEnum.Synchronized, SyncFixture.DocumentStatus(data.Path, unconfirmedId));
            }
        }

        [Fact]
        public void PackageWithAWrongPasswordIsRefused()
        {
            using (var data = new CompanyUnitFixture.DataFolder())
            {
                // Take(7) stops after the Ok that submits the wrong password; Cancel replaces the
                // licence Ok and the Close.
                var commands = NewUnitFromPackage(Package(data.Path, "K1.ralsaLio", 50m, 45m), "spatne").Take(7).Append("tap " + Strings.Cancel).ToArray();

                var screens = HostRun.Run(data.Path, commands);

                // screens[7] follows the Ok that submits the wrong password.
                Assert.Contains(Strings.InvalidPassword2, screens[7]);
                Assert.Contains("(InitPage)", screens[8]);
                // After Cancel, the password prompt, drawn with "+-- password", is no longer on
                // the screen.
                Assert.DoesNotContain("+-- password", screens[8]);
                using (var global = new DatabaseConnection(Path.Combine(data.Path, "mk_global.sqlite")))
                {
                    Assert.Equal(0, global.ExecuteScalar<int>("select count(*) from CompanyUnit"));
                }
            }
        }

        /// <summary>
        /// InitPage: package form, customer number, the file, its password, then past the licence
        /// dialog and the result page.
        /// </summary>
        private static string[] NewUnitFromPackage(string package, string password)
        {
            // The commands run in order: continue, customer number, import button, the package
            // path, Ok, the password, Ok, then Ok on the licence dialog and Close on the result
            // page.
            return new[]
            {
                "tap " + Strings.Continue, "type PackageCustomerIdEntry 12345", "tap " + Strings.ImportPackageButton,
                "type " + package, "tap " + Strings.Ok, "type " + password, "tap " + Strings.Ok, "tap " + Strings.Ok, "tap " + Strings.Close
            };
        }

        /// <summary>
        /// The accounting program's package of the demo company: its stock items (the coffee with
        /// the given count and price), one partner, one price level, numerical series and the empty
        /// lists. An answer to an exported package also confirms the device and the voucher.
        /// </summary>
        private static string Package(string dataDir, string name, decimal coffeeCount, decimal coffeePrice, string deviceGuid = null, string confirmedVoucherId = null)
        {
            // Single throws unless exactly one stockHeader has the code KAVA; the other stock
            // items are left as the template has them.
            XDocument stock = SyncFixture.Template("SKz.xml");
            XElement coffee = stock.Descendants(XmlNamespace.StkNamespace + "stockHeader").Single(h => (string)h.Element(XmlNamespace.StkNamespace + "code") == "KAVA");
            // SetElementValue replaces the child's value, or adds the child if the template lacks
            // it.
            coffee.SetElementValue(XmlNamespace.StkNamespace + "count", coffeeCount);
            coffee.SetElementValue(XmlNamespace.StkNamespace + "sellingPrice", coffeePrice);

            // Each key is an entry's path inside the package and each value is the document stored
            // there.
            var files = new Dictionary<string, XDocument>
            {
                ["Kasa.xml"] = SyncFixture.Template("Kasa.xml"),
                ["SKz/001.xml"] = stock,
                ["SKzVC/001.xml"] = SyncFixture.Template("Ucet.xml"),
                ["AD/001.xml"] = List(XmlNamespace.LAdbNamespace + "addressbook",
                    new XElement(XmlNamespace.AdbNamespace + "addressbookHeader",
                        new XElement(XmlNamespace.AdbNamespace + "id", 1),
                        new XElement(XmlNamespace.AdbNamespace + "identity",
                            new XElement(XmlNamespace.TypNamespace + "address",
                                new XElement(XmlNamespace.TypNamespace + "company", "Pekárna U Mlýna s.r.o."),
                                new XElement(XmlNamespace.TypNamespace + "city", "Praha"),
                                new XElement(XmlNamespace.TypNamespace + "ico", "12345679"))))),
                ["SkCeny.xml"] = List(XmlNamespace.LstNamespace + "itemSellingPrice",
                    new XElement(XmlNamespace.LstNamespace + "id", 1),
                    new XElement(XmlNamespace.LstNamespace + "code", "Prodejní"),
                    new XElement(XmlNamespace.LstNamespace + "name", "Prodejní cena"),
                    new XElement(XmlNamespace.LstNamespace + "priceType", "basicPrice"),
                    new XElement(XmlNamespace.LstNamespace + "calculation", "includedVAT")),
            };
            // These lists are taken from their templates unchanged, each under its template's file
            // name.
            foreach (string list in new[] { "CRady", "SkSt", "SkKat", "CIN", "FormUh", "Ucet", "PHzauc" })
            {
                files[list + ".xml"] = SyncFixture.Template(list + ".xml");
            }

            // The answer parts are added only with a device Guid; confirmedVoucherId must then be
            // given too, because XAttribute rejects a null value.
            if (deviceGuid != null)
            {
                // Kasa.xml must hold exactly one KasaRalsaLioResponse element; the import response
                // naming K1 and the device is put first inside it.
                files["Kasa.xml"].Descendants(CompanyXmlName.KasaRalsaLioResponse).Single().AddFirst(
                    new XElement(CashBoxXmlName.RalsaLioImportResponse,
                        new XElement(CashBoxXmlName.RalsaLioName, "K1"),
                        new XElement(CashBoxXmlName.RalsaLioDeviceGuid, deviceGuid)));
                // PH/001.xml carries one ok response whose id is the voucher to confirm, and
                // vouchers without an entry stay unconfirmed.
                files["PH/001.xml"] = Response(new XElement(Rsp + "responsePackItem", new XAttribute("version", "2.0"), new XAttribute("id", confirmedVoucherId), new XAttribute("state", "ok"),
                    new XElement(XmlNamespace.ProNamespace + "prodejkaResponse", new XAttribute("version", "2.0"), new XAttribute("state", "ok"))));
            }

            // The package is always written with Password, so the password given to
            // NewUnitFromPackage decides whether the app accepts it.
            return SyncFixture.WritePackage(Path.Combine(dataDir, name), Password, files);
        }

        /// <summary>
        /// Each call gets a fresh Guid, so no two lists share an item id.
        /// </summary>
        private static XDocument List(XName itemName, params XElement[] content)
        {
            // The address book folder is read for the answers to sent partners too, which take
            // their item's id as a Guid.
            return Response(new XElement(Rsp + "responsePackItem", new XAttribute("version", "2.0"), new XAttribute("id", Guid.NewGuid()), new XAttribute("state", "ok"),
                new XElement(itemName, new XAttribute("version", "2.0"), content)));
        }

        /// <summary>
        /// Wraps one item in the responsePack envelope shared by every list and answer, with state
        /// ok and fixed ico and programVersion attributes; the declaration names Windows-1250.
        /// </summary>
        private static XDocument Response(XElement item)
        {
            return new XDocument(new XDeclaration("1.0", "Windows-1250", null),
                new XElement(Rsp + "responsePack", new XAttribute("version", "2.0"), new XAttribute("id", "001"), new XAttribute("state", "ok"),
                    new XAttribute("programVersion", "13000.1 (01.1.2025)"), new XAttribute("ico", "87654326"), item));
        }
    }
}
