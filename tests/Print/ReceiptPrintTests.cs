/*
 * Checks the byte stream that the sale voucher print manager builds for a Czech receipt printer at
 * two row widths. PrintTestSetup prepares the Czech culture and the container before each test.
 * PrintTestSetup.ReceiptLines then removes the printer's control sequences and decodes the
 * remaining bytes from code page 852 into lines, so the assertions can compare plain row text.
 * Every amount in the voucher is consistent: the items, the VAT recap, the total and the change
 * all add up to the asserted values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Interfaces;
using Velsara.Common.Util;
using Velsara.Print;
using Velsara.Print.Constants;
using Velsara.Print.DataTypes;
using Velsara.Print.Managers;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;
using Velsara.Print.Printers;
using Velsara.Print.Utils;
using Xunit;

namespace ralsaLio.Tests.Print
{
    /// <summary>
    /// xUnit creates a new instance for each test case, so the constructor's setup runs again
    /// before every row of the theory.
    /// </summary>
    public class ReceiptPrintTests
    {
        public ReceiptPrintTests()
        {
            // This must run before any print manager is built, because the manager is resolved
            // from the container that this call fills.
            PrintTestSetup.Register();
        }

        /// <summary>
        /// The same voucher is printed at both widths to check that labels stay left-aligned and
        /// amounts right-aligned whatever the row length.
        /// </summary>
        [Theory]
        [InlineData(32)]
        [InlineData(48)]
        public void SaleVoucherReceiptHasHeaderItemsVatRecapAndTotalsInCodePage852(int charsOnRow)
        {
            // IsPaperCut is the reason the output has to end with a cut sequence.
            var settings = new PrinterSettings { SelectedPrinterType = (int)PrinterType.Common, NumberOfCharsPrintedOnRow = charsOnRow, IsPaperCut = true };
            var manager = PrintHelper.GetPrintManager<SaleVoucherSaleVoucherPrintManager<PrintableSaleVoucher>, PrintableSaleVoucher>(settings);
            // The Czech culture and locale give the Czech labels ("Daňový doklad", "CELKEM") and
            // comma decimals that the assertions below expect.
            manager.Init(CultureInfo.GetCultureInfo("cs-CZ"), AlredorApplicationLocaleEnum.Czech);

            var bytes = manager.GetPrintableData(CreateSaleVoucher()).ToArray();
            var lines = PrintTestSetup.ReceiptLines(bytes, manager.Printer);

            // The output starts with the ESC/POS reset (ESC @) and character-table select (ESC t)
            // commands.
            Assert.Equal(new byte[] { 27, 64, 27, 116, 18 }, bytes.Take(5));
            // The output ends with GS V, the ESC/POS paper-cut command.
            Assert.Equal(new byte[] { 29, 86, 66, 1 }, bytes.Skip(bytes.Length - 4));
            // The first four lines are joined, so the label and the document number are found
            // whether or not they share a row.
            var header = string.Join(" ", lines.Take(4));
            Assert.Contains("Daňový doklad č.:", header);
            Assert.Contains("P24-0001", header);
            // Date carries a +02:00 offset at 10:30, so it is 2 May whether or not it is shifted
            // to UTC.
            Assert.Contains("Datum: 02.05.2024", lines);
            Assert.Contains("Pekařství Šťastný", lines);
            // Item rows end with the price including VAT: 30,00 + 3,60 = 33,60 for the rolls.
            Assert.Contains(lines, l => l.StartsWith("Rohlík") && l.EndsWith("33,60"));
            Assert.Contains(lines, l => l.StartsWith("Káva s sebou") && l.EndsWith("60,50"));
            Assert.Contains(lines, l => l.TrimStart().StartsWith("10 ks"));
            Assert.Contains("Rekapitulace daní v Kč", lines);
            // Each recap row starts with the base and ends with base plus VAT: 50,00 + 10,50 =
            // 60,50.
            Assert.Contains(lines, l => l.TrimStart().StartsWith("50,00") && l.EndsWith("60,50"));
            Assert.Contains(lines, l => l.TrimStart().StartsWith("30,00") && l.EndsWith("33,60"));
            // The label and the amount fill the row exactly. "CELKEM" is 6 characters and "94,10
            // Kč" is 8, so 14 are subtracted; at 32 characters this leaves 18 spaces.
            Assert.Contains("CELKEM" + new string(' ', charsOnRow - 14) + "94,10 Kč", lines);
            // "Zaplaceno Kč" (12) plus "100,00" (6) gives 18, which is subtracted from the width.
            Assert.Contains("Zaplaceno Kč" + new string(' ', charsOnRow - 18) + "100,00", lines);
            // The change is 100,00 − 94,10 = 5,90. "Vráceno Kč" (10) plus "5,90" (4) gives 14.
            Assert.Contains("Vráceno Kč" + new string(' ', charsOnRow - 14) + "5,90", lines);
            var cp852 = Encoding.GetEncoding(852).GetBytes("Pekařství Šťastný");
            // The raw bytes, before any stripping, must hold the company name as code page 852
            // bytes, which proves the registered encoder was used.
            Assert.Contains(Convert.ToHexString(cp852), Convert.ToHexString(bytes));
        }

        /// <summary>
        /// Rohlík is 10 × 3 = 30 at rate 2 with 3,60 VAT, matching PriceLow/PriceLowVat. Káva is 50
        /// at rate 1 with 10,50 VAT, matching PriceHigh/PriceHighVat. The total is 33,60 + 60,50 =
        /// 94,10.
        /// </summary>
        private static PrintableSaleVoucher CreateSaleVoucher()
        {
            var voucher = new PrintableSaleVoucher
            {
                DocumentNumber = "P24-0001",
                Date = new DateTimeOffset(2024, 5, 2, 10, 30, 0, TimeSpan.FromHours(2)),
                DateTax = new DateTime(2024, 5, 2),
                Currency = "Kč",
                Company = new PrintableCompany
                {
                    Name = "Pekařství Šťastný",
                    IdentificationNumber = "12345678",
                    TaxIdentificationNumber = "CZ12345678",
                    Street = "Dlouhá",
                    Number = "12",
                    Zip = "110 00",
                    City = "Praha",
                    IsVatPayer = true
                },
                PriceHigh = 50m,
                PriceHighVat = 10.50m,
                PriceLow = 30m,
                PriceLowVat = 3.60m,
                TotalPrice = 94.10m,
                PaymentTypePrintInfos = new List<PaymentTypePrintInfo>
                {
                    new PaymentTypePrintInfo { Code = "cash", Name = "Hotově", ReceivedAmount = 100m, ReceivedAmountInHomeCurrency = 100m }
                }
            };
            voucher.Items.Add(new PrintableDocumentItem { Id = Guid.NewGuid(), Text = "Rohlík", Quantity = 10, UnitOfMeasurement = "ks", UnitPrice = 3m, Price = 30m, Vat = 3.60m, VatRate = 2, ShowPriceAndVat = true });
            voucher.Items.Add(new PrintableDocumentItem { Id = Guid.NewGuid(), Text = "Káva s sebou", Quantity = 1, UnitOfMeasurement = "ks", UnitPrice = 50m, Price = 50m, Vat = 10.50m, VatRate = 1, ShowPriceAndVat = true });
            return voucher;
        }
    }

    /// <summary>
    /// Container registrations the print library needs, and the receipt text read back from the
    /// printer bytes.
    /// </summary>
    internal static class PrintTestSetup
    {
        /// <summary>
        /// Numbers print in the current culture, which is Czech in the app.
        /// </summary>
        public static void Register()
        {
            // Numbers come out with a decimal comma ("94,10") only because the current culture is
            // Czech.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("cs-CZ");
            AlredorPrintInitialization.RegisterTypesToDependencyInjectionContainer();
            // Registered after the library's own types, so that strings reach the printer bytes
            // through Encoding.GetEncoding.
            AlredorDependencyContainerProvider.Container.RegisterType<IStringEncoder, CodePageStringEncoder>();
        }

        /// <summary>
        /// Drops the printer's own control sequences and decodes the rest from code page 852.
        /// </summary>
        public static string[] ReceiptLines(byte[] data, BasePrinter printer)
        {
            // Working on hex text lets string.Replace remove whole byte sequences; each listed
            // sequence is removed wherever it occurs.
            var hex = Convert.ToHexString(data);
            foreach (var sequence in new[] { printer.PrinterInit, printer.CharSet, printer.BoldOn, printer.BoldOff, printer.CutPaper, printer.OpenCashDrawer })
            {
                hex = hex.Replace(Convert.ToHexString(sequence), string.Empty);
            }

            // After stripping, only text and line breaks remain, so splitting on '\n' yields one
            // entry per printed row.
            return Encoding.GetEncoding(852).GetString(Convert.FromHexString(hex)).Split('\n');
        }

        public class CodePageStringEncoder : IStringEncoder
        {
            /// <summary>
            /// The encoding name passed by the print library is resolved by Encoding.GetEncoding;
            /// an unknown name makes it throw.
            /// </summary>
            public byte[] EncodeString(string input, string encodingName) => Encoding.GetEncoding(encodingName).GetBytes(input);
        }
    }
}
