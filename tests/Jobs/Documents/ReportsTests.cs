using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ralsaLio.Database.Connections;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using ralsaLio.Tests.Pdf;
using Xunit;
using static ralsaLio.Tests.Jobs.Documents.DocumentsFixture;
using static ralsaLio.Tests.App.CompanyUnitFixture;

namespace ralsaLio.Tests.Jobs.Documents
{
    /// <summary>
    /// ReportsPage over the cash-box documents of a period chosen on ReportsFilterPage: the
    /// documents, items, payment methods and VAT tabs, and the report printed at the printer
    /// stand-in, previewed and exported to PDF.
    /// </summary>
    public class ReportsTests
    {
        /// <summary>
        /// Coffees in cash and rolls (reduced VAT) by card today, tea in cash yesterday: a period
        /// from today sums per payment method and per VAT rate without the tea.
        /// </summary>
        [Fact]
        public void ReportsSumThePeriodPerPaymentMethodAndVatRate()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                // The rolls get VAT rate 2 before they are sold, so their sale lands in the
                // reduced row of the VAT tab.
                Execute(data.Path, "update StockItem set VatRate = 2 where Code = 'ROHLIK'");
                // PR1 is tea in cash, PR2 two coffees in cash (90), and PR3 ten rolls by card
                // (30).
                HostRun.Run(data.Path, Commands(Sale(null, "Čaj"), Sale(null, "Káva", "Káva"), Sale("Platební kartou", Enumerable.Repeat("Rohlík", 10).ToArray())));
                // PR1 moves to 22:00 yesterday, outside a period that starts today.
                Execute(data.Path, "update Document set Date = ? where DocumentNumber = 'PR1'", new DateTimeOffset(DateTime.Today.AddHours(-2)).UtcTicks);
                // Entry #1 gets yesterday and then today. The list after Use keeps only today's
                // PR3 and PR2.
                string[] commands = Commands(OpenPage(Strings.Reports), new[]
                {
                    "tap Filter", "type #1 " + DateTime.Today.AddDays(-1).ToString("dd.MM.yyyy"), "type #1 " + DateTime.Today.ToString("dd.MM.yyyy"),
                    "tap " + Strings.Use, "tap " + Strings.Items, "tap " + Strings.PaymentMethods, "tap " + Strings.Vat
                });
                List<string> screens = HostRun.Run(data.Path, commands);

                Assert.Equal(new[] { "PR3", "PR2", "PR1" }, Rows(After(commands, screens, "tap " + Strings.Reports)));
                Assert.Equal(new[] { "PR3", "PR2" }, Rows(After(commands, screens, "tap " + Strings.Use)));
                Shows("Káva | 2 | " + Money(90m), After(commands, screens, "tap " + Strings.Items));
                Shows("Rohlík | 10 | " + Money(30m), After(commands, screens, "tap " + Strings.Items));
                Shows("Hotově | " + Money(90m), After(commands, screens, "tap " + Strings.PaymentMethods));
                Shows("Platební kartou | " + Money(30m), After(commands, screens, "tap " + Strings.PaymentMethods));
                string vat = After(commands, screens, "tap " + Strings.Vat);
                // The coffees' 90 splits into 74.38 and 15.62, and the rolls' 30 into 26.10 and
                // 3.90.
                Shows("Základní | " + Money(74.38m), vat);
                Shows(" | " + Money(15.62m), vat);
                Shows("Snížená | " + Money(26.10m), vat);
                Shows(" | " + Money(3.90m), vat);
            }
        }

        /// <summary>
        /// Two coffees paid in two equal cash parts: the payment methods tab counts both parts.
        /// </summary>
        [Fact]
        public void EqualPaymentsOfOneVoucherAreAllSummed()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            {
                HostRun.Run(data.Path, Sale(null, "Káva", "Káva"));
                using (var connection = new DatabaseConnection(CompanyDatabase(data.Path)))
                {
                    // Every payment row is set to 45, then copied through a temp table with a new
                    // Id. This gives each row an equal twin, so a sum that dropped equal rows
                    // would show 45 instead of 90.
                    connection.Execute("update DocumentPayment set AcceptedAmount = 45, AcceptedAmountInCzk = 45");
                    connection.Execute("create temp table Part as select * from DocumentPayment");
                    connection.Execute("update Part set Id = ?", Guid.NewGuid().ToString());
                    connection.Execute("insert into DocumentPayment select * from Part");
                }

                string[] commands = Commands(OpenPage(Strings.Reports), new[] { "tap " + Strings.PaymentMethods });
                List<string> screens = HostRun.Run(data.Path, commands);

                Shows("Hotově | " + Money(90m), Final(commands, screens));
            }
        }

        /// <summary>
        /// A coffee in cash (45) and a roll by card (3) are printed through the cash printer and
        /// previewed. They are then printed again with the PDF choice, which writes a file under
        /// cache/temp and posts a notification with its path.
        /// </summary>
        [Fact]
        public void SalesReportIsPrintedPreviewedAndExportedToPdf()
        {
            using (var data = CompanyUnitFixture.OpenedDemoCompany())
            using (var printer = new PrinterStandIn(Path.Combine(data.Path, "printed")))
            {
                UsePrinter(data.Path, printer.Port);
                string print = "tap " + Strings.Print;
                string[] commands = Commands(Sale(null, "Káva"), Sale("Platební kartou", "Rohlík"), OpenPage(Strings.Reports), new[]
                {
                    "tap " + Strings.ReportPrint, "pick " + Strings.Printer + " Pokladní tiskárna", "tap printPreview.png", "back", print,
                    "pick " + Strings.Printer + " Zobrazit pdf", print
                });
                List<string> screens = HostRun.Run(data.Path, commands);

                Shows("(PrintPreviewPage)", After(commands, screens, "tap printPreview.png"));
                // The text is matched with its column padding, as the preview and the job lay it
                // out.
                Shows("Hotově                     45,00", After(commands, screens, "tap printPreview.png"));
                string job = Assert.Single(printer.Jobs(1));
                Assert.Contains("Hotově                     45,00", job);
                Assert.Contains("Platební kartou             3,00", job);
                string pdf = Directory.GetFiles(Path.Combine(data.Path, "cache", "temp"), "*.pdf").Single();
                // The second Print tap, made after switching to the PDF choice, is the one that
                // must post the notification.
                Shows("notification: open PDF " + pdf, After(commands, screens, print, 2));
                Assert.Contains("Hotově", PdfTestSupport.ReadText(File.OpenRead(pdf)));
            }
        }
    }
}
