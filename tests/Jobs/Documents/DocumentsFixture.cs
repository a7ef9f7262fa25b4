using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ralsaLio.Constants;
using ralsaLio.Database.Connections;
using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.Tests.App;
using Velsara.Print.Constants;

namespace ralsaLio.Tests.Jobs.Documents
{
    /// <summary>
    /// What the document, stock, address book and report tests make for themselves: documents made
    /// at the cash box of an opened demo company (tiles Čaj, Káva, Rohlík), a network printer at the
    /// printer stand-in, EET switched on in the settings, and reads of the company database.
    /// </summary>
    internal static class DocumentsFixture
    {
        /// <summary>
        /// A sale at the cash box, one tap per piece (e.g. "Káva", "Káva" for two coffees), paid by
        /// the payment method given, or by the default (cash).
        /// </summary>
        public static string[] Sale(string paymentMethod, params string[] tiles)
        {
            var commands = new List<string> { "tap HLAVNI" };
            commands.AddRange(tiles.Select(tile => "pick CashBoxTileItems " + tile));
            commands.Add("tap zaplatit.png");
            if (paymentMethod != null)
            {
                commands.Add("pick " + Strings.PaymentMethod + " " + paymentMethod);
            }

            commands.Add("tap " + Strings.Pay);
            return commands.ToArray();
        }

        /// <summary>
        /// The same pieces given out on an issue slip (the payment page changed to the slip).
        /// </summary>
        public static string[] IssueSlip(params string[] tiles)
        {
            return new[] { "tap HLAVNI" }.Concat(tiles.Select(tile => "pick CashBoxTileItems " + tile))
                .Concat(new[] { "tap zaplatit.png", "tap " + Strings.Change, "tap " + Strings.Save }).ToArray();
        }

        public static string[] OpenPage(string page)
        {
            return new[] { "tap menu", "tap " + page };
        }

        public static string[] Commands(params IEnumerable<string>[] parts)
        {
            return parts.SelectMany(part => part).ToArray();
        }

        /// <summary>
        /// The screen printed after the command's first run (or its n-th run).
        /// </summary>
        public static string After(string[] commands, List<string> screens, string command, int occurrence = 1)
        {
            int index = -1;
            for (int found = 0; found < occurrence; found++)
            {
                index = Array.IndexOf(commands, command, index + 1);
                if (index < 0)
                {
                    throw new ArgumentException("No such command: " + command);
                }
            }

            return screens[index + 1];
        }

        /// <summary>
        /// The screen printed after the last command.
        /// </summary>
        public static string Final(string[] commands, List<string> screens)
        {
            return screens[commands.Length];
        }

        /// <summary>
        /// Asserts the text is on the screen, and shows the whole screen when it is not.
        /// </summary>
        public static void Shows(string text, string screen)
        {
            Xunit.Assert.True(screen.Contains(text), "'" + text + "' is not on the screen:" + Environment.NewLine + screen);
        }

        /// <summary>
        /// The first cells of the rows of the screen's first list (document numbers, names).
        /// </summary>
        public static List<string> Rows(string screen)
        {
            return screen.Split('\n').Select(line => System.Text.RegularExpressions.Regex.Match(line, @"^  \d+\. \[?([^|\]]+?) ?[|\]]"))
                .Where(match => match.Success).Select(match => match.Groups[1].Value).ToList();
        }

        /// <summary>
        /// An amount as the phone's screen begins it (the digits after the first two depend on the
        /// culture's number format).
        /// </summary>
        public static string Money(decimal amount)
        {
            return amount.ToString("#,0.00", new CultureInfo("cs-CZ"));
        }

        public static List<T> All<T>(string dataDir) where T : new()
        {
            using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(dataDir)))
            {
                return connection.Table<T>().ToList();
            }
        }

        /// <summary>
        /// A column of the company database (documents are read this way: their model needs the
        /// app's container).
        /// </summary>
        public static List<T> Column<T>(string dataDir, string sql, params object[] arguments)
        {
            using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(dataDir)))
            {
                return connection.QueryScalars<T>(sql, arguments);
            }
        }

        public static decimal Quantity(string dataDir, string code)
        {
            return All<StockItem>(dataDir).Single(i => i.Code == code).Quantity;
        }

        /// <summary>
        /// A network printer at the stand-in, chosen as the unit's printer: the row and the choice
        /// the hardware page saves.
        /// </summary>
        public static void UsePrinter(string dataDir, int port)
        {
            var printer = new Printer
            {
                Id = Guid.NewGuid(),
                Alias = "Pokladní tiskárna",
                Name = "Síťová tiskárna",
                MacAddress = "TcpMacAddress",
                Port = PrinterPort.TCP,
                Ip = "127.0.0.1",
                TcpPort = port,
                NumberOfCharsPrintedOnRow = 32,
                NumberOfAppendedLines = 2,
                IsPaperCut = true,
                TimeoutAfterPrint = 1000,
                Format = PrintFormat.Paragon
            };
            using (var connection = new DatabaseConnection(CompanyUnitFixture.CompanyDatabase(dataDir)))
            {
                connection.Insert(printer);
                connection.Execute("update Settings set SelectedPrinterId = ?", printer.Id);
            }
        }

        /// <summary>
        /// The settings' EET tab: EET on with a taxpayer certificate (a PKCS#12 file without a
        /// password in the data folder's certificate store), premises 11, a 5 s limit; then back at
        /// the cash box.
        /// </summary>
        public static string[] EnableEet(string dataDir)
        {
            string folder = Path.Combine(dataDir, "certificates");
            Directory.CreateDirectory(folder);
            using (RSA key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=CZ87654326", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                {
                    File.WriteAllBytes(Path.Combine(folder, "taxpayer.p12"), certificate.Export(X509ContentType.Pkcs12, string.Empty));
                }
            }

            return new[]
            {
                "tap menu", "tap " + Strings.Settings, "tap " + Strings.Eet, "tap #1", "tap eet_choose_certificate.png", "tap taxpayer.p12",
                "type " + Strings.EetBusinessPremisesId + " 11", "type " + Strings.EetTimeout + " 5", "tap " + Strings.Save, "tap menu", "tap " + Strings.CashBox
            };
        }
    }
}
