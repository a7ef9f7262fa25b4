/*
 * Builds a stock item report from a fixed header and a list of sales, renders it with
 * PdfStockItemReport and reads the PDF back as text. Report plugs the list and the cs-CZ culture
 * into StockItemReportBase. The tests then check item rows, per-unit subtotals, the grand total,
 * and that the header repeats on every page.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Velsara.Common.Interfaces;
using Velsara.Common.Models;
using Velsara.Pdf.PDF;
using Xunit;

namespace ralsaLio.Tests.Pdf
{
    public class PdfStockItemReportTests
    {
        /// <summary>
        /// Fixed header data; the company name is what the tests look for on each page.
        /// </summary>
        private class Header : IReportHeaderData
        {
            public string CompanyName => "Pekárna Novák s.r.o.";
            public string IdentificationNumber => "12345678";
            public string BusinessPremises => "Provozovna 1";
            public string StreetWithNumber => "Hlavní 1";
            public string City => "Brno";
            public string CashBoxName => "Pokladna 1";
            public string CashBoxDescription => string.Empty;
        }

        private class Report : StockItemReportBase
        {
            public Report(List<SaleByStockItem> items)
                : base(new Header(), CultureInfo.GetCultureInfo("cs-CZ"))
            {
                ItemReportList = items;
                IsCashBoxNameVisible = true;
            }

            protected override string ReportTypeName => string.Empty;
        }

        private static SaleByStockItem Item(string name, decimal quantity, string unit, decimal price, decimal total) =>
            new SaleByStockItem { Name = name, Quantity = quantity, UnitOfMeasurement = unit, Price = price, TotalPrice = total };

        [Fact]
        public void StockItemReportExportsItemsUnitSubtotalsAndTotal()
        {
            // Amounts are expected with the Czech decimal comma, so 62.50m reads as 62,50 and 30
            // as 30,00.
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("cs-CZ");
            var report = new Report(new List<SaleByStockItem>
            {
                Item("Rohlík", 30, "ks", 62.50m, 75m),
                Item("Chléb", 2, "ks", 83.04m, 93m),
                Item("Mouka", 1.5m, "kg", 26.79m, 30m),
            });

            var text = PdfTestSupport.ReadText(new PdfStockItemReport(report, PdfTestSupport.Context(), "Vytvořeno v testu").ExportAsPdf());

            Assert.Contains("Pekárna Novák s.r.o.", text);
            Assert.Matches(new Regex(@"Rohlík\s+30,00 ks\s+62,50\s+75,00"), text);
            Assert.Matches(new Regex(@"Mouka\s+1,50 kg\s+26,79\s+30,00"), text);
            // One subtotal per unit, in the order the units first appear, then the grand total.
            Assert.Matches(new Regex(@"ks\s+32,00\s+145,54\s+168,00"), text);
            Assert.Matches(new Regex(@"kg\s+1,50\s+26,79\s+30,00"), text);
            // Grand total: prices 145,54 + 26,79 = 172,33 and totals 168 + 30 = 198,00; no
            // quantity is matched before them.
            Assert.Matches(new Regex(@"\s172,33\s+198,00"), text);
        }

        [Fact]
        public void LongReportContinuesOnNextPageWithItsHeader()
        {
            CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo("cs-CZ");
            // 120 rows, each with quantity, price and total equal to its number, so the report
            // runs past one page.
            var items = Enumerable.Range(1, 120).Select(i => Item("Položka " + i, i, "ks", i, i)).ToList();

            var report = new PdfStockItemReport(new Report(items), PdfTestSupport.Context(), string.Empty);
            var text = PdfTestSupport.ReadText(report.ExportAsPdf());

            Assert.True(report.PdfFixedDocument.Pages.Count > 1);
            Assert.Contains("Položka 120", text);
            // The company name appears once per page, so its count equals the page count.
            Assert.Equal(report.PdfFixedDocument.Pages.Count, Regex.Matches(text, "Pekárna Novák s.r.o.").Count);
        }
    }
}
