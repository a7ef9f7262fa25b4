/*
 * Prints a daily sales report through the sales report print manager at 42 characters per row and
 * reads back its lines. One test fills a report with two payment methods and one VAT rate and
 * checks the exact width of each row. The other test passes empty lists and checks that the VAT
 * heading still prints without any rate rows. DailySalesReport supplies the report-type word, and
 * HeaderData supplies fixed company and cash box details.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Interfaces;
using Velsara.Common.Models;
using Velsara.Print.Constants;
using Velsara.Print.Managers;
using Velsara.Print.Models;
using Velsara.Print.Utils;
using Xunit;

namespace ralsaLio.Tests.Print
{
    public class SalesReportPrintTests
    {
        [Fact]
        public void DailySalesReportPrintsItsNamePaymentMethodsAndVatRecap()
        {
            // Setup is called inside each test, because this class has no constructor doing it.
            PrintTestSetup.Register();
            var settings = new PrinterSettings { SelectedPrinterType = (int)PrinterType.Common, NumberOfCharsPrintedOnRow = 42 };
            // SalesReportBase is the model type, so any subclass such as DailySalesReport can be
            // printed.
            var manager = PrintHelper.GetPrintManager<SalesReportPrintManager, SalesReportBase>(settings);
            manager.Init(CultureInfo.GetCultureInfo("cs-CZ"), AlredorApplicationLocaleEnum.Czech);
            var day = new DateTime(2024, 5, 2);
            var report = new DailySalesReport(new HeaderData(), CultureInfo.GetCultureInfo("cs-CZ"))
            {
                StartOfPeriod = day,
                EndOfPeriod = day,
                IsCashBoxNameVisible = true,
                PartialReports = new List<SalesByPaymentMethodsPartialReport>
                {
                    new SalesByPaymentMethodsPartialReport
                    {
                        // The one partial period covers the whole day. Its payment amounts, 100 +
                        // 50, match TotalSum of 150. The VAT row, 123,97 + 26,03, gives the same
                        // 150.
                        StartOfPartialPeriod = day,
                        EndOfPartialPeriod = day,
                        TotalSumLabel = "Tržba za den",
                        TotalSum = 150m,
                        SalesByPaymentMethods = new List<SaleByPaymentMethod>
                        {
                            new SaleByPaymentMethod { PaymentMethodName = "Hotově", Amount = 100m },
                            new SaleByPaymentMethod { PaymentMethodName = "Kartou", Amount = 50m }
                        }
                    }
                },
                PrintableVats = new List<PrintableVat> { new PrintableVat { VatRate = 1, VatName = "21 %", AmountWithoutVat = 123.97m, Vat = 26.03m } }
            };

            var lines = PrintTestSetup.ReceiptLines(manager.GetPrintableData(report).ToArray(), manager.Printer);

            // The title "Tržby za den" ends with ReportTypeName. The cash box appears because
            // IsCashBoxNameVisible is set: 12 + 21 + 9 characters fill the 42-character row.
            Assert.Equal("Tržby za den" + new string(' ', 21) + "Kasa: K01", lines[1]);
            // Compared trimmed, because the name row may carry padding.
            Assert.Contains("Pekařství Šťastný", lines.Select(l => l.Trim()));
            // "Hotově" (6) + 30 spaces + "100,00" (6) = 42.
            Assert.Contains("Hotově" + new string(' ', 30) + "100,00", lines);
            // The label comes from TotalSumLabel: 12 + 24 + 6 = 42.
            Assert.Contains("Tržba za den" + new string(' ', 24) + "150,00", lines);
            // VatName "21 %" is appended to the base label: 11 + 25 + 6 = 42.
            Assert.Contains("Základ 21 %" + new string(' ', 25) + "123,97", lines);
            // The VAT label is padded to the same 11 characters as "Základ 21 %", so the amount
            // column starts at the same place: 11 + 26 + 5 = 42.
            Assert.Contains("DPH    21 %" + new string(' ', 26) + "26,03", lines);
        }

        /// <summary>
        /// Both lists are empty and IsCashBoxNameVisible is left unset, which checks that an empty
        /// report still prints.
        /// </summary>
        [Fact]
        public void SalesReportWithAnEmptyVatListPrintsWithoutRates()
        {
            PrintTestSetup.Register();
            var settings = new PrinterSettings { SelectedPrinterType = (int)PrinterType.Common, NumberOfCharsPrintedOnRow = 42 };
            var manager = PrintHelper.GetPrintManager<SalesReportPrintManager, SalesReportBase>(settings);
            manager.Init(CultureInfo.GetCultureInfo("cs-CZ"), AlredorApplicationLocaleEnum.Czech);
            var day = new DateTime(2024, 5, 2);
            var report = new DailySalesReport(new HeaderData(), CultureInfo.GetCultureInfo("cs-CZ"))
            {
                StartOfPeriod = day,
                EndOfPeriod = day,
                PartialReports = new List<SalesByPaymentMethodsPartialReport>(),
                PrintableVats = new List<PrintableVat>()
            };

            var lines = PrintTestSetup.ReceiptLines(manager.GetPrintableData(report).ToArray(), manager.Printer);

            // The VAT section heading is printed even when there are no rates.
            Assert.Contains("Sazba daně", lines.Select(l => l.Trim()));
            // With no PrintableVat entries, no base row may appear.
            Assert.DoesNotContain(lines, l => l.StartsWith("Základ "));
        }

        /// <summary>
        /// The minimal subclass of the abstract report; only the type word differs.
        /// </summary>
        private class DailySalesReport : SalesReportBase
        {
            public DailySalesReport(IReportHeaderData headerData, CultureInfo cultureInfo) : base(headerData, cultureInfo)
            {
            }

            /// <summary>
            /// Appended to the report title, as the first test's "Tržby za den" shows.
            /// </summary>
            protected override string ReportTypeName => "den";
        }

        /// <summary>
        /// Fixed header data. CashBoxName "K01" is the value that the title row shows.
        /// </summary>
        private class HeaderData : IReportHeaderData
        {
            public string CompanyName => "Pekařství Šťastný";
            public string IdentificationNumber => "12345678";
            public string BusinessPremises => string.Empty;
            public string StreetWithNumber => "Dlouhá 12";
            public string City => "Praha";
            public string CashBoxName => "K01";
            public string CashBoxDescription => string.Empty;
        }
    }
}
