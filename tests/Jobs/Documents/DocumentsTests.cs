using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using EetServer;
using ralsaLio.Constants.Xml;
using ralsaLio.Eet;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using ralsaLio.Tests.Pdf;
using Xunit;
using static ralsaLio.Tests.Jobs.Documents.DocumentsFixture;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.Documents
{
    /// <summary>
    /// DocumentsPage with documents made at the cash box: the sale voucher and issue slip lists,
    /// their detail tabs, the row actions (action sheet) and the list toolbar actions, each checked
    /// by what it leaves: a file in the data folder, a job at the printer stand-in, a registration
    /// at the EET stand-in, rows gone from the database and the stock given back.
    /// </summary>
    public class DocumentsTests
    {
        /// <summary>
        /// Two coffees at 45 make PR1 for 90. The list row and the screen after each tab tap must
        /// each show their own part: number, cash payment, items with their total, the EET tab's
        /// not-entered state, VAT and sync state.
        /// </summary>
        [Fact]
        public void SaleFromTheCashBoxShowsInTheListAndItsDetailTabs()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                // pick #1 1 opens the first list row, and each tab tap that follows is checked
                // against the screen it leaves.
                string[] commands = Commands(Sale(null, "Káva", "Káva"), OpenPage(Strings.Documents), new[]
                {
                    "pick #1 1", "tap " + Strings.Detail, "tap " + Strings.Items, "tap " + Strings.Payments, "tap " + Strings.Eet,
                    "tap " + Strings.Vat, "tap " + Strings.Synchronization
                });
                List<string> screens = HostRun.Run(data.Path, commands);

                Shows("1. [PR1 | " + DateTime.Today.ToString("dd.MM.yyyy") + " | " + Money(90m), After(commands, screens, "tap " + Strings.Documents));
                Shows("entry #1: \"PR1\"", After(commands, screens, "tap " + Strings.Detail));
                Shows("Hotově", After(commands, screens, "tap " + Strings.Detail));
                Shows("Káva | " + Money(45m), After(commands, screens, "tap " + Strings.Items));
                Shows("Celkem " + Money(90m), After(commands, screens, "tap " + Strings.Items));
                Shows("Hotově | " + Money(90m), After(commands, screens, "tap " + Strings.Payments));
                Shows(Strings.DoNotEnter, After(commands, screens, "tap " + Strings.Eet));
                // The VAT tab splits the 90 into 74.38 and 15.62, which sum back to 90.
                string vat = After(commands, screens, "tap " + Strings.Vat);
                Shows(Money(74.38m), vat);
                Shows(Money(15.62m), vat);
                Shows(Strings.NotSynchronized, After(commands, screens, "tap " + Strings.Synchronization));
            }
        }

        /// <summary>
        /// Each row action runs on PR1 in turn and is checked by its own trace. Delete removes the
        /// row the other actions need, so it has to come last.
        /// </summary>
        [Fact]
        public void RowActionsPreviewSaveSharePrintAndDelete()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var printer = new PrinterStandIn(Path.Combine(data.Path, "printed")))
            {
                UsePrinter(data.Path, printer.Port);
                // Each action starts by reopening the row's action sheet with open. Preview, PDF,
                // share and print then ask for the form, which report answers, while XML saving
                // asks only for Ok.
                string open = "pick #1 1";
                string report = "tap " + Strings.SaleVoucher;
                string[] commands = Commands(Sale(null, "Káva", "Káva"), OpenPage(Strings.Documents), new[]
                {
                    open, "tap " + Strings.PrintPreview, report, "back",
                    open, "tap " + Strings.Pdf, report,
                    open, "tap " + Strings.Share, report,
                    open, "tap " + Strings.SaveToXml, "tap " + Strings.Ok,
                    open, "tap " + Strings.Print, report,
                    open, "tap " + Strings.Delete, "tap " + Strings.Ok
                });
                List<string> screens = HostRun.Run(data.Path, commands);

                Assert.Contains(screens, s => s.Contains("(PrintPreviewPage)") && s.Contains("PR1"));
                Assert.Contains("PR1", PdfTestSupport.ReadText(File.OpenRead(Path.Combine(data.Path, "Documents", "pdf", "PR1.pdf"))));
                Assert.Contains(screens, s => s.Contains("notification: share " + Path.Combine(data.Path, "Documents", "pdf")));
                Assert.Contains("PR1", File.ReadAllText(Directory.GetFiles(Path.Combine(data.Path, "Documents", "xml"), "*.xml").Single()));
                // Single proves that only one job reached the printer, although preview, PDF and
                // share ran before Print.
                Assert.Contains("PR1", Assert.Single(printer.Jobs(1)));
                Shows(Strings.NoAvailableSaleVouchers, Final(commands, screens));
                Assert.Empty(Column<string>(data.Path, "select DocumentNumber from Document"));
                // Deleting the sale gives the two coffees back, so the stock returns to 50.
                Assert.Equal(50m, Quantity(data.Path, "KAVA"));
            }
        }

        /// <summary>
        /// PR1 (one coffee) and PR2 (two rolls) are saved together to XML and then removed
        /// together, which must return the stock to 50 coffees and 100 rolls.
        /// </summary>
        [Fact]
        public void ListToolbarSavesAllToXmlAndDeletesAll()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                string[] commands = Commands(Sale(null, "Káva"), Sale(null, "Rohlík", "Rohlík"), OpenPage(Strings.Documents), new[]
                {
                    "tap " + Strings.SaveAllToXml, "tap " + Strings.Ok, "tap " + Strings.DeleteAll, "tap " + Strings.Yes
                });
                List<string> screens = HostRun.Run(data.Path, commands);

                // Single asserts that Save all writes one XML file holding both vouchers, not one
                // file per voucher.
                string xml = File.ReadAllText(Directory.GetFiles(Path.Combine(data.Path, "Documents", "xml"), "*.xml").Single());
                Assert.Contains("PR1", xml);
                Assert.Contains("PR2", xml);
                // The confirmation gives the count with the Czech plural, 2 záznamy for two
                // records.
                Shows(string.Format(Strings.RemovalOfDocumentsQ, "2 záznamy"), After(commands, screens, "tap " + Strings.DeleteAll));
                Shows(Strings.NoAvailableSaleVouchers, Final(commands, screens));
                Assert.Empty(Column<string>(data.Path, "select DocumentNumber from Document"));
                Assert.Equal((50m, 100m), (Quantity(data.Path, "KAVA"), Quantity(data.Path, "ROHLIK")));
            }
        }

        /// <summary>
        /// Sales made while the EET service is out of reach keep their error state; with the EET
        /// stand-in up, the row action sends one and the toolbar sends the rest, and each gets the
        /// FIK the stand-in gave it.
        /// </summary>
        [Fact]
        public void SalesNotRegisteredAreSentToTheEetStandInFromTheList()
        {
            int port = FreePort();
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var server = new EetStandInServer(port))
            {
                var unreachable = new Dictionary<string, string> { ["EET_SERVICE_URL"] = "http://127.0.0.1:" + FreePort() + "/" };
                HostRun.Run(data.Path, unreachable, Commands(EnableEet(data.Path), Sale(null, "Káva"), new[] { "tap " + Strings.Continue },
                    Sale(null, "Čaj"), new[] { "tap " + Strings.Continue }));
                Assert.Equal(new[] { (int)DocumentEetStatusEnum.Error, (int)DocumentEetStatusEnum.Error }, Column<int>(data.Path, "select EetStatus from Document"));

                server.Start();
                var standIn = new Dictionary<string, string> { ["EET_SERVICE_URL"] = "http://127.0.0.1:" + port + "/" };
                // PR1 is sent from its action sheet. Its sheet is then reopened so its actions can
                // be checked, and cancelled, and the toolbar sends what is left, which is PR2
                // alone.
                string[] commands = Commands(OpenPage(Strings.Documents), new[]
                {
                    "pick #1 PR1", "tap " + Strings.SendToEet, "pick #1 PR1", "tap " + Strings.Cancel, "tap " + Strings.SendAllDocumentsToEet, "tap " + Strings.Ok
                });
                List<string> screens = HostRun.Run(data.Path, standIn, commands);

                // screens[i + 1] is the screen after commands[i]. After the last pick of PR1, now
                // registered, the sheet must no longer offer Send to EET.
                Assert.DoesNotContain("[" + Strings.SendToEet + "]", screens[Array.LastIndexOf(commands, "pick #1 PR1") + 1]);
                // The bulk summary is formatted with 1, 1 and 0, as only PR2 remained unsent.
                Shows(string.Format(Strings.EetSendAllDocumentsToEetCompletedSummary, 1, 1, 0), After(commands, screens, "tap " + Strings.SendAllDocumentsToEet));
                Assert.Equal(new[] { (int)DocumentEetStatusEnum.Success, (int)DocumentEetStatusEnum.Success }, Column<int>(data.Path, "select EetStatus from Document"));
                // Each stored FIK must be 39 characters of lowercase hex digits and dashes.
                Assert.All(Column<string>(data.Path, "select EetFiscalIdentificationCode from Document"), fik => Assert.Matches("^[0-9a-f-]{39}$", fik));
            }
        }

        /// <summary>
        /// The filter page narrows the list: a day range takes the whole last day (a sale moved to
        /// half an hour before midnight of yesterday), the amount typed as text takes its bound,
        /// also on the issue slips' tab. VÝCHOZÍ leaves no bound: a sale larger than any before shows.
        /// </summary>
        [Fact]
        public void FilterNarrowsTheListByDayRangeAndAmount()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                // This creates PR1 (one roll), PR2 (two coffees, 90), VY1 (one coffee, 45) and VY2
                // (three coffees, 135).
                HostRun.Run(data.Path, Commands(Sale(null, "Rohlík"), Sale(null, "Káva", "Káva"), IssueSlip("Káva"), IssueSlip("Káva", "Káva", "Káva")));
                // PR2 moves to 23:30 yesterday, stored as the UTC ticks of that local moment, so
                // only a range that takes the whole last day finds it.
                Execute(data.Path, "update Document set Date = ? where DocumentNumber = 'PR2'", new DateTimeOffset(DateTime.Today.AddMinutes(-30)).UtcTicks);
                string yesterday = DateTime.Today.AddDays(-1).ToString("dd.MM.yyyy");
                // Fields are addressed by index: #1 and #2 take the day range, #4 bounds the sales
                // from above and #3 bounds the issue slips from below. Each DefaultUpper tap
                // resets the filter before the next one is set.
                string[] commands = Commands(OpenPage(Strings.Documents), new[]
                {
                    "tap Filter", "type #1 " + yesterday, "type #2 " + yesterday, "tap " + Strings.Use,
                    "tap Filter", "tap " + FormattedStrings.DefaultUpper, "type #4 50", "tap " + Strings.Use,
                    "tap Filter", "tap " + FormattedStrings.DefaultUpper, "tap " + Strings.Use,
                    "tap " + Strings.IssueSlips, "tap Filter", "type #3 100", "tap " + Strings.Use
                }, OpenPage(Strings.CashBox), Sale(null, "Káva", "Káva", "Káva"), OpenPage(Strings.Documents));
                List<string> screens = HostRun.Run(data.Path, commands);

                // The list is newest first: PR1 from today, then PR2 from yesterday.
                Assert.Equal(new[] { "PR1", "PR2" }, Rows(After(commands, screens, "tap " + Strings.Documents)));
                Assert.Equal(new[] { "PR2" }, Rows(After(commands, screens, "tap " + Strings.Use)));
                // The second Use, with 50 in #4, keeps PR1 (one roll, below 50) and drops PR2 at
                // 90.
                Assert.Equal(new[] { "PR1" }, Rows(After(commands, screens, "tap " + Strings.Use, 2)));
                // The fourth Use, on the issue slips' tab with 100 in #3, keeps VY2 at 135 and
                // drops VY1 at 45.
                Assert.Equal(new[] { "VY2" }, Rows(After(commands, screens, "tap " + Strings.Use, 4)));
                // PR3 (three coffees, 135) is larger than any earlier sale and still shows after
                // the list is reopened, so the reset left no amount bound.
                Assert.Equal(new[] { "PR3", "PR1", "PR2" }, Rows(Final(commands, screens)));
                Assert.DoesNotContain("InvalidCastException", File.ReadAllText(Path.Combine(data.Path, "AppCenter", "appcenter.log")));
            }
        }

        /// <summary>
        /// Two sales go out in a package; the accounting program's answer takes one with a warning
        /// and refuses the other. The result page's links open the list with the predefined filter
        /// of each group.
        /// </summary>
        [Fact]
        public void PredefinedFiltersOfTheSynchronisationResultNarrowTheList()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                // The first run exports both sales as a package, which Answer reads back.
                HostRun.Run(data.Path, Commands(Sale(null, "Káva"), Sale(null, "Čaj"), OpenPage(Strings.Synchronization),
                    new[] { "tap " + string.Format(Strings.ExportNewDocuments, 2).ToUpper(), "tap " + Strings.Ok }));
                // Ids are ordered by document number, so documentIds[0] is PR1 and documentIds[1]
                // is PR2.
                string answer = Answer(data.Path, Column<string>(data.Path, "select Id from Document order by DocumentNumber"));
                string warnings = "tap " + Strings.SuccessfullyWithWarning + ":";
                string errors = "tap " + Strings.Unsuccessfully + ":";
                // The import page gets the answer typed in. warnings then opens the list, back
                // returns to the result page, and errors opens the list again.
                string[] commands = Commands(OpenPage(Strings.Synchronization), new[]
                {
                    "tap " + Strings.ImportPackage.ToUpper(), "type " + answer, "tap " + Strings.Ok, warnings, "back", errors
                });
                List<string> screens = HostRun.Run(data.Path, commands);

                Shows("(SynchronizationResultPage)", After(commands, screens, "tap " + Strings.Ok));
                Assert.Equal(new[] { "PR1" }, Rows(After(commands, screens, warnings)));
                Shows("FilterOn.png", After(commands, screens, warnings));
                Assert.Equal(new[] { "PR2" }, Rows(After(commands, screens, errors)));
            }
        }

        /// <summary>
        /// The answer package to the unit's first export: PR1 taken with a warning, PR2 refused.
        /// </summary>
        private static string Answer(string dataDir, List<string> documentIds)
        {
            // The package written by the first export supplies the device GUID that the answer has
            // to echo.
            Dictionary<string, XDocument> exported = Sync.SyncFixture.ReadPackage(Path.Combine(dataDir, "Documents", "balicky", "K12PH_001.ralsaLio"), null);
            XDocument cashBox = Sync.SyncFixture.Template("Kasa.xml");
            // The cash-box response is put first inside the template's response element. It names
            // the unit K1 and copies the exported device GUID.
            cashBox.Descendants(CompanyXmlName.KasaRalsaLioResponse).Single().AddFirst(new XElement(CashBoxXmlName.RalsaLioImportResponse,
                new XElement(CashBoxXmlName.RalsaLioName, "K1"), exported["Kasa.xml"].Descendants(CashBoxXmlName.RalsaLioDeviceGuid).Single()));
            XNamespace rsp = CommonXmlName.RspResponsePack.Namespace;
            // Windows-1250 response pack with one item per sale, keyed by that sale's Id. The
            // first item has state ok and an rdc detail with state warning and errNo 201; the
            // second has state error and a note.
            var vouchers = new XDocument(new XDeclaration("1.0", "Windows-1250", null),
                new XElement(CommonXmlName.RspResponsePack, new XAttribute("version", "2.0"), new XAttribute("id", "001"), new XAttribute("state", "ok"), new XAttribute("ico", "87654326"),
                    new XElement(CommonXmlName.RspResponsePackItem, new XAttribute("version", "2.0"), new XAttribute("id", documentIds[0]), new XAttribute("state", "ok"),
                        new XElement(XmlNamespace.ProNamespace + "prodejkaResponse", new XAttribute("version", "2.0"), new XAttribute("state", "ok"),
                            new XElement(XmlNamespace.RdcNamespace + "importDetails",
                                new XElement(CommonXmlName.RdcDetail, new XElement(CommonXmlName.RdcState, "warning"), new XElement(CommonXmlName.RdcErrNo, "201"),
                                    new XElement(CommonXmlName.RdcNote, "Zásoba byla vyskladněna do záporu."))))),
                    new XElement(CommonXmlName.RspResponsePackItem, new XAttribute("version", "2.0"), new XAttribute("id", documentIds[1]), new XAttribute("state", "error"),
                        new XAttribute("note", "Doklad nebyl přijat."))));
            // The package is written as K1-2.ralsaLio in the data folder, and its return value is
            // what the test types on the import page.
            return Sync.SyncFixture.WritePackage(Path.Combine(dataDir, "K1-2.ralsaLio"), null,
                new Dictionary<string, XDocument> { ["Kasa.xml"] = cashBox, ["PH/001.xml"] = vouchers });
        }

        /// <summary>
        /// Three coffees on one issue slip make VY1 for 135. Its tabs show the items and 111.57 as
        /// the VAT base, and deleting it empties the tab, removes the row and brings the coffee
        /// stock back to 50.
        /// </summary>
        [Fact]
        public void IssueSlipFromTheCashBoxShowsInItsTabAndIsDeleted()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                // IssueSlips switches tabs before pick #1 1 opens the slip. back returns to the
                // list so the action sheet can be opened again for the delete.
                string[] commands = Commands(IssueSlip("Káva", "Káva", "Káva"), OpenPage(Strings.Documents), new[]
                {
                    "tap " + Strings.IssueSlips, "pick #1 1", "tap " + Strings.Detail, "tap " + Strings.Items, "tap " + Strings.Vat, "back",
                    "pick #1 1", "tap " + Strings.Delete, "tap " + Strings.Ok
                });
                List<string> screens = HostRun.Run(data.Path, commands);

                Shows("1. [VY1 | " + DateTime.Today.ToString("dd.MM.yyyy") + " | " + Money(135m), After(commands, screens, "tap " + Strings.IssueSlips));
                Shows("Káva | " + Money(45m), After(commands, screens, "tap " + Strings.Items));
                Shows(Money(111.57m), After(commands, screens, "tap " + Strings.Vat));
                Shows(Strings.NoIssueSlipsAvailable, Final(commands, screens));
                Assert.Empty(Column<string>(data.Path, "select DocumentNumber from IssueSlip"));
                Assert.Equal(50m, Quantity(data.Path, "KAVA"));
            }
        }
    }
}
