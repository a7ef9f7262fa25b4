/*
 * Renders a stock item report into the PDF page as a four-column table: a header row, one row per
 * item, one subtotal row per unit of measurement, and a closing grand-total row. Each step takes
 * the vertical position already used on the page and returns the new one, so the calls must run in
 * order. Rows are drawn through a shared string layout and font inherited from the base report.
 * Before each item or subtotal row, a new page is started if one line height no longer fits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Models;
using Velsara.Pdf.Extensions;
using Xfinium.Pdf.Graphics;

namespace Velsara.Pdf.PDF
{
    public class PdfStockItemReport : PdfReportCommon<StockItemReportBase>
    {           
        /// <summary>
        /// Extra vertical gap added below the header rule before the first item row.
        /// </summary>
        private const double MarginAfterTableHeader = 6F;
        /// <summary>
        /// Shows two to four decimals: 2.5 becomes "2.50" and 1.23456 becomes "1.2346".
        /// </summary>
        private const string QuantityFormat = "0.00##";     

        public PdfStockItemReport(StockItemReportBase reportData, Dictionary<string, object> context, string createdInLabel) : base(reportData, context, createdInLabel)
        {
            
        }

        protected override double GenerateContent(double usedHeightOfPage)
        { 
            // Each section continues from the height returned by the previous one.
            usedHeightOfPage = AddItemTemplateHeader(usedHeightOfPage);
            usedHeightOfPage = AddItemTemplateLines(usedHeightOfPage);
                       
            usedHeightOfPage = AddUnitOfMeasurementSummary(usedHeightOfPage);
            usedHeightOfPage = AddItemTemplateSummary(usedHeightOfPage);

            return usedHeightOfPage;
        }

        private double AddItemTemplateHeader(double usedHeightOfPage)
        {                        
            Arial.Size = 9F;
            
            var rowLabels = new List<string>
            {
                GetLocalizedString("SupplyLabelling"),
                GetLocalizedString("Quantity"),
                GetLocalizedString("TotalPriceWithoutVat"),
                GetLocalizedString("TotalPriceWithoutCurrency")
            };

            // The rule is drawn at the height below the header, but its return value is not kept;
            // only the fixed margin moves the position.
            usedHeightOfPage = AddColumns(rowLabels, usedHeightOfPage);

            AddLine(usedHeightOfPage, AbsoluteSideContentPadding);

            usedHeightOfPage += MarginAfterTableHeader;

            return usedHeightOfPage;
        }

        private double AddItemTemplateLines(double usedHeightOfPage)
        {
            foreach (var i in ReportData.ItemReportList)
            {
                // Only room for one line height is checked, so a row whose first column wraps can
                // still run past the page end.
                if (!ExistsSpaceOnPage(usedHeightOfPage, GetLineHeight()))
                {
                    usedHeightOfPage = AddPage();
                }

                usedHeightOfPage = AddItemTemplateLine(usedHeightOfPage, i);
            }

            return usedHeightOfPage;
        }

        private double AddItemTemplateLine(double usedHeightOfPage, SaleByStockItem line)
        {

            Arial.Size = 9F;
            
            var rowLabels = new List<string>
            {
                line.Name,
                line.Quantity.ToString(QuantityFormat) + " " + line.UnitOfMeasurement,
                line.Price.ToString("N2"),
                line.TotalPrice.ToString("N2")
            };

            return AddColumns(rowLabels, usedHeightOfPage);

        }

        private double AddUnitOfMeasurementSummary(double usedHeightOfPage)
        {
            Arial.Size = 9F;

            usedHeightOfPage = AddLine(usedHeightOfPage, AbsoluteSideContentPadding);
            usedHeightOfPage += 5F;

            // LINQ GroupBy keeps groups in the order their unit first appears. Each group gives a
            // label with the unit appended and sums of quantity, price and total price. An empty
            // item list gives no subtotal rows.
            var unitOfMeasurementItems = ReportData.ItemReportList.GroupBy(x => x.UnitOfMeasurement).Select(i => new List<string>
            {
                GetLocalizedString("TotalPriceWithoutCurrency") + " " + i.Key,
                i.Sum(x => x.Quantity).ToString(QuantityFormat),
                i.Sum(x => x.Price).ToString("N2"),
                i.Sum(x => x.TotalPrice).ToString("N2")                                                             
                    
            }).ToList();

            foreach (var p in unitOfMeasurementItems)
            {
                if (!ExistsSpaceOnPage(usedHeightOfPage, GetLineHeight()))
                {
                    usedHeightOfPage = AddPage();
                }

                usedHeightOfPage = AddIUnitOfMeasurementSummaryLine(usedHeightOfPage, p);
            }

            return usedHeightOfPage;                                
        }

        private double AddIUnitOfMeasurementSummaryLine(double usedHeightOfPage, List<string> line)
        {
            Arial.Size = 9F;
            
            var rowLabels = line;

            return AddColumns(rowLabels, usedHeightOfPage);
        }

        private double AddItemTemplateSummary(double usedHeightOfPage)
        {
            Arial.Size = 9F;
            
            usedHeightOfPage = AddLine(usedHeightOfPage, AbsoluteSideContentPadding);
            usedHeightOfPage += 5F;

            var rowLabels = new List<string>
            {
                GetLocalizedString("TotalPriceWithoutCurrency"),
                string.Empty,
                ReportData.ItemReportList.Sum(x=>x.Price).ToString("N2"),
                ReportData.ItemReportList.Sum(x=>x.TotalPrice).ToString("N2")
            };

            usedHeightOfPage = AddColumns(rowLabels, usedHeightOfPage);
            usedHeightOfPage = AddLine(usedHeightOfPage, AbsoluteSideContentPadding);

            return usedHeightOfPage;
        }

        private double AddColumns(IReadOnlyList<string> columnsContent, double usedHeightOfPage)
        {
            // An empty row has no first column to measure, so it is rejected.
            if (columnsContent.Count == 0)
            {
                throw new ArgumentException();
            }

            int totalColumns = columnsContent.Count;
            int totalRemainingColumns = totalColumns - 1;
            // The printable width is split evenly. For example, a 595-wide page with 30 padding
            // and 4 columns gives (595 - 60) / 4 = 133.75 per column.
            double columnWidth = (PdfPage.Width - (2F * AbsoluteSideContentPadding)) / totalColumns;

            // Only the first column's wrapped line count moves the height. The other columns are
            // drawn on the same starting line, and any wrapping they have does not add height.
            double newUsedHeightOfPage = AddFirstColumn(usedHeightOfPage, columnWidth, columnsContent[0]);
            
            if (totalRemainingColumns >= 1)
            {
                for (int i = 1; i <= totalRemainingColumns; i++)
                {
                    AddColumn(columnWidth, columnsContent[i], i);
                }
            }
            
            return newUsedHeightOfPage;
        }

        private double AddFirstColumn(double usedHeightOfPage, double columnWidth, string columnContent)
        {
            // These settings on the shared layout must be made first: AddColumn only changes
            // alignment and X, and it reuses this Y, width and font.
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            StringLayout.X = AbsoluteSideContentPadding;
            StringLayout.Y = usedHeightOfPage;
            StringLayout.Width = columnWidth;
            
            double requiredLines = PdfPage.Graphics.DrawContentAndWrapIfNeeded(StringLayout, StringApperance, columnContent);

            // Height grows by whole lines. For example, text wrapped onto 2 lines with a line
            // height of 12 adds 24.
            double newUsedHeightOfPage = requiredLines * LineHeight;

            return usedHeightOfPage + newUsedHeightOfPage;
        }


        private void AddColumn(double columnWidth, string columnContent, int columnPosition)
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // Column 2 of width 133.75 with padding 30 starts at X = 30 + 2 × 133.75 = 297.5, and
            // its text is right-aligned inside that column.
            StringLayout.X = AbsoluteSideContentPadding +
                             (columnPosition * columnWidth);                           
            
            
            PdfPage.Graphics.DrawContentAndWrapIfNeeded(StringLayout, StringApperance, columnContent);
        }
    }
}
