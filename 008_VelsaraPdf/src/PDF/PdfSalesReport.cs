/*
 * Lays out a sales report on PDF pages in this order: one block per partial period, an optional
 * whole-period block, and an optional boxed VAT recapitulation. Each block has a drawing method
 * that advances and returns the vertical position. Each also has a paired Get…Height method that
 * measures the same texts with the same font sizes, so the caller can check ExistsSpaceOnPage and
 * start a new page before drawing. All drawing goes through the shared StringLayout,
 * StringApperance and font objects of the base class, so each step resets the alignment, position,
 * size and font it relies on.
 */
using System.Collections.Generic;

using Velsara.Common.Models;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Resources;

using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf.PDF
{
    public class PdfSalesReport : PdfReportCommon<SalesReportBase>
    {
        /// <summary>
        /// Multiplier on the VAT headline's text height; 2 makes the headline take up twice its
        /// measured height.
        /// </summary>
        private const double VatHeadlineLineHeight = 2d;
        /// <summary>
        /// Vertical gap added after every payment-method block, and included in the space check
        /// made before that block is drawn.
        /// </summary>
        private const int PartialReportSpacing = 20;
        /// <summary>
        /// Inset between the VAT box border and its content, used both as a vertical gap and as a
        /// horizontal indent of every VAT column.
        /// </summary>
        private const int VatReportSpacing = 5;

        /// <summary>
        /// Factor on a text height that gives the small gaps above and below the payment-methods
        /// header row and above the total row.
        /// </summary>
        private double LineHeightMargin => 0.30000000000000004d;

        public PdfSalesReport(SalesReportBase dataContainer, Dictionary<string, object> context, string createdInLabel) : base(dataContainer, context, createdInLabel)
        {
        }

        /// <summary>
        /// Order matters: each section starts at the height returned by the previous one, and the
        /// returned value tells the caller how much of the current page is used.
        /// </summary>
        protected override double GenerateContent(double usedHeightOfPage)
        {
            usedHeightOfPage = AddPartialReports(usedHeightOfPage);
            usedHeightOfPage = AddWholePeriodReport(usedHeightOfPage);
            usedHeightOfPage = AddVatReport(usedHeightOfPage);

            return usedHeightOfPage;
        }

        private double AddPartialReports(double usedHeight)
        {
            // Each block is measured before drawing. If the block plus its trailing gap doesn't
            // fit, a new page is started and drawing begins at the height AddPage returns.
            foreach (var partialReport in ReportData.PartialReports)
            {
                if (!ExistsSpaceOnPage(usedHeight, GetPartialReportHeight(partialReport) + PartialReportSpacing))
                {
                    usedHeight = AddPage();
                }
                
                // The spacing is added after the block, so the next block or section starts below
                // the gap.
                usedHeight = AddPartialReport(usedHeight, partialReport) + PartialReportSpacing;
            }

            return usedHeight;
        }

        /// <summary>
        /// Sums the four parts that AddPartialReport draws. Any change to a drawing step needs the
        /// matching change here, or the page-break check will measure something other than what is
        /// drawn.
        /// </summary>
        protected double GetPartialReportHeight(SalesByPaymentMethodsPartialReport partialReport,
            bool isWholePeriod = false)
        {
            var partialHeight = 0d;

            partialHeight += GetReportHeaderHeight(partialReport, isWholePeriod);

            partialHeight += GetPaymentMethodsHeaderHeight();

            partialHeight += GetPaymentMethodsHeight(partialReport);

            partialHeight += GetPaymentMethodsFooterHeight(partialReport);

            return partialHeight;
        }

        /// <summary>
        /// Draws the header, column header, rows and total in sequence, each starting where the
        /// previous one ended. Nothing here starts a new page, so callers check the space first.
        /// </summary>
        protected double AddPartialReport(double usedHeight, SalesByPaymentMethodsPartialReport partialReport,
            bool isWholePeriod = false)
        {
            usedHeight = AddReportHeader(usedHeight, partialReport, isWholePeriod);
            usedHeight = AddPaymentMethodsHeader(usedHeight);
            usedHeight = AddPaymentMethods(usedHeight, partialReport);
            usedHeight = AddPaymentMethodsFooter(usedHeight, partialReport);

            return usedHeight;
        }
        
        /// <summary>
        /// Whole-period blocks use the report's overall start and end dates after the range label.
        /// Partial blocks use their own dates, showing a single dd.MM.yyyy date when start equals
        /// end and a from–to range otherwise. The range text comes from the localized FromToLabel
        /// format, with the two formatted dates as its arguments.
        /// </summary>
        private string GetReportHeader(SalesByPaymentMethodsPartialReport partialReport, bool isWholePeriod)
        {
            var result = string.Empty;

            if (isWholePeriod)
            {
                result = GetLocalizedString("ReportDateRangeLabel") + " " +
                         string.Format(GetLocalizedString("FromToLabel"), ReportData.StartOfPeriod.ToString("dd.MM.yyyy"),
                             ReportData.EndOfPeriod.ToString("dd.MM.yyyy"));
            }
            else
            {
                var period = partialReport.StartOfPartialPeriod != partialReport.EndOfPartialPeriod
                    ? string.Format(GetLocalizedString("FromToLabel"), partialReport.StartOfPartialPeriod.ToString("dd.MM.yyyy"),
                        partialReport.EndOfPartialPeriod.ToString("dd.MM.yyyy"))
                    : $"{partialReport.StartOfPartialPeriod:dd.MM.yyyy}";

                result = GetLocalizedString("DateLabel") + " " + period;
            }

            return result;
        }

        /// <summary>
        /// Draws the header in 9‑pt bold at the left padding, with the box sized to its measured
        /// width. It then advances by the text height times LineHeight and adds a double rule
        /// beneath.
        /// </summary>
        protected double AddReportHeader(double usedHeight, SalesByPaymentMethodsPartialReport partialReport,
            bool isWholePeriod)
        {
            var header = GetReportHeader(partialReport, isWholePeriod);

            // Size is set on the shared font before measuring because the measurement uses
            // whatever size the font currently holds; GetReportHeaderHeight sets the same value so
            // both agree.
            ArialBold.Size = 9;
            var headerSize = PdfTextEngine.MeasureString(header, ArialBold);

            StringApperance.Font = ArialBold;

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;

            StringLayout.X = AbsoluteSideContentPadding;
            StringLayout.Y = usedHeight;
            StringLayout.Width = headerSize.Width;
            StringLayout.Height = headerSize.Height;

            PdfPage.Graphics.DrawString(header, StringApperance, StringLayout);

            usedHeight += headerSize.Height * LineHeight;

            usedHeight = AddDoubleLine(usedHeight, AbsoluteSideContentPadding);

            return usedHeight;
        }

        /// <summary>
        /// Measured counterpart of AddReportHeader: the header text height times LineHeight, plus
        /// the double rule's height.
        /// </summary>
        protected double GetReportHeaderHeight(SalesByPaymentMethodsPartialReport partialReport, bool isWholePeriod)
        {
            var result = 0d;

            var header = GetReportHeader(partialReport, isWholePeriod);

            ArialBold.Size = 9;

            var headerSize = PdfTextEngine.MeasureString(header, ArialBold);
            result += headerSize.Height * LineHeight;

            result += GetDoubleLineHeight();

            return result;
        }

        /// <summary>
        /// Splits the usable width into three equal columns: method name left-aligned in the first,
        /// units right-aligned in the second, and the currency-total label right-aligned in the
        /// third. The third column's X is chosen so its right edge meets the right padding. For
        /// example, a page 594.72 wide with a padding of 30 gives colWidth 178.24, and the columns
        /// start at 30, 208.24 and 386.48.
        /// </summary>
        protected double AddPaymentMethodsHeader(double usedHeight)
        {
            var colWidth = (PdfPage.Width - 2 * AbsoluteSideContentPadding) / 3;

            var method = GetLocalizedString("MethodLabel");

            ArialBold.Size = 9;
            var methodSize = PdfTextEngine.MeasureString(method, ArialBold);

            // Gap above the row, sized from the label's text height so it scales with the font.
            usedHeight += methodSize.Height * LineHeightMargin;

            StringApperance.Font = ArialBold;

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            StringLayout.X = AbsoluteSideContentPadding;
            StringLayout.Y = usedHeight;
            StringLayout.Width = colWidth;
            StringLayout.Height = methodSize.Height;

            PdfPage.Graphics.DrawString(method, StringApperance, StringLayout);

            var unitsLabel = GetLocalizedString("UnitsLabel");

            // Width is still colWidth from the first column, so the right-aligned units label ends
            // at the second column's right edge.
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = AbsoluteSideContentPadding + colWidth;
            StringLayout.Height = methodSize.Height;

            PdfPage.Graphics.DrawString(unitsLabel, StringApperance, StringLayout);

            var totalCzkLabel = GetLocalizedString("TotalCzkLabel");
            var totalCzkSize = PdfTextEngine.MeasureString(totalCzkLabel, ArialBold);

            // Starting at page width minus padding minus colWidth puts this column's right edge
            // exactly on the right padding.
            StringLayout.X = PdfPage.Width - AbsoluteSideContentPadding - colWidth;
            StringLayout.Height = totalCzkSize.Height;

            PdfPage.Graphics.DrawString(totalCzkLabel, StringApperance, StringLayout);

            usedHeight += methodSize.Height * LineHeight;

            usedHeight = AddLine(usedHeight, AbsoluteSideContentPadding);

            // Gap below the rule; together with the gap above, this is why the height method
            // counts LineHeightMargin twice.
            usedHeight += methodSize.Height * LineHeightMargin;

            return usedHeight;
        }

        /// <summary>
        /// Counts the two margins, the label row and the rule in the same proportions that
        /// AddPaymentMethodsHeader advances by, all measured with the same 9‑pt bold font.
        /// </summary>
        protected double GetPaymentMethodsHeaderHeight()
        {
            var resultHeight = 0d;

            var method = GetLocalizedString("MethodLabel");

            ArialBold.Size = 9;
            var methodSize = PdfTextEngine.MeasureString(method, ArialBold);

            resultHeight += methodSize.Height * LineHeightMargin * 2;
            resultHeight += methodSize.Height * LineHeight;

            resultHeight += GetLineHeight();

            return resultHeight;
        }

        /// <summary>
        /// Writes one row per payment method in 9‑pt regular text, using the same three-column
        /// split as the header. Each row advances by the method name's height times LineHeight, so
        /// the name text sets the row height. An empty list draws no rows but still adds the
        /// closing rule.
        /// </summary>
        protected double AddPaymentMethods(double usedHeight, SalesByPaymentMethodsPartialReport partialReport)
        {
            var colWidth = (PdfPage.Width - 2 * AbsoluteSideContentPadding) / 3;

            foreach (var paymentMethod in partialReport.SalesByPaymentMethods)
            {
                Arial.Size = 9;
                var methodSize = PdfTextEngine.MeasureString(paymentMethod.PaymentMethodName, Arial);

                // The font is switched back to regular here because the header left it bold.
                StringApperance.Font = Arial;

                StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
                StringLayout.X = AbsoluteSideContentPadding;
                StringLayout.Y = usedHeight;
                StringLayout.Width = colWidth;
                StringLayout.Height = methodSize.Height;

                PdfPage.Graphics.DrawString(paymentMethod.PaymentMethodName, StringApperance, StringLayout);

                // Units are optional: when null, the middle column stays blank for that row, while
                // the amount is always written.
                if (paymentMethod.NumberOfUnits != null)
                {
                    // N2 formats with group separators and two decimals in the current thread
                    // culture.
                    var unitsAsString = paymentMethod.NumberOfUnits.Value.ToString("N2");
                    var unitsSize = PdfTextEngine.MeasureString(unitsAsString, Arial);

                    StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                    StringLayout.X = AbsoluteSideContentPadding + colWidth;
                    StringLayout.Height = unitsSize.Height;

                    PdfPage.Graphics.DrawString(unitsAsString, StringApperance, StringLayout);
                }

                var amount = paymentMethod.Amount.ToString("N2");
                var amountSize = PdfTextEngine.MeasureString(amount, Arial);

                StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                StringLayout.X = PdfPage.Width - AbsoluteSideContentPadding - colWidth;
                StringLayout.Height = amountSize.Height;

                PdfPage.Graphics.DrawString(amount, StringApperance, StringLayout);

                usedHeight += methodSize.Height * LineHeight;
            }

            usedHeight = AddLine(usedHeight, AbsoluteSideContentPadding);

            return usedHeight;
        }

        /// <summary>
        /// Mirrors AddPaymentMethods: sums each name's 9‑pt height times LineHeight, then adds the
        /// closing rule.
        /// </summary>
        protected double GetPaymentMethodsHeight(SalesByPaymentMethodsPartialReport partialReport)
        {
            var resultHeight = 0d;

            foreach (var paymentMethod in partialReport.SalesByPaymentMethods)
            {
                Arial.Size = 9;
                var methodSize = PdfTextEngine.MeasureString(paymentMethod.PaymentMethodName, Arial);

                resultHeight += methodSize.Height * LineHeight;
            }

            resultHeight += GetLineHeight();

            return resultHeight;
        }

        /// <summary>
        /// Writes the block total in 11‑pt bold, with its label left-aligned and the formatted
        /// TotalSum right-aligned against the right padding, then draws a thick rule.
        /// </summary>
        protected double AddPaymentMethodsFooter(double usedHeight, SalesByPaymentMethodsPartialReport partialReport)
        {
            var totalSumLabel = partialReport.TotalSumLabel;

            ArialBold.Size = 11;
            var totalSumLabelSize = PdfTextEngine.MeasureString(totalSumLabel, ArialBold);

            usedHeight += totalSumLabelSize.Height * LineHeightMargin;

            StringApperance.Font = ArialBold;

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;

            StringLayout.X = AbsoluteSideContentPadding;
            StringLayout.Y = usedHeight;
            StringLayout.Width = totalSumLabelSize.Width;
            StringLayout.Height = totalSumLabelSize.Height;

            PdfPage.Graphics.DrawString(totalSumLabel, StringApperance, StringLayout);

            var totalSumValue = partialReport.TotalSum.ToString("N2");
            var totalSumValueSize = PdfTextEngine.MeasureString(totalSumValue, ArialBold);

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // X is pulled left by the value's own width, so the right-aligned text ends at the
            // right padding whatever its length.
            StringLayout.X = PdfPage.Width - AbsoluteSideContentPadding - totalSumValueSize.Width;
            StringLayout.Width = totalSumValueSize.Width;
            StringLayout.Height = totalSumValueSize.Height;

            PdfPage.Graphics.DrawString(totalSumValue, StringApperance, StringLayout);

            usedHeight += totalSumLabelSize.Height * LineHeight;

            usedHeight = AddFatLine(usedHeight, AbsoluteSideContentPadding);

            return usedHeight;
        }

        /// <summary>
        /// Same 11‑pt bold measurement as the footer: the single leading margin, the text row and
        /// the thick rule.
        /// </summary>
        protected double GetPaymentMethodsFooterHeight(SalesByPaymentMethodsPartialReport partialReport)
        {
            var resultHeight = 0d;

            var totalSumLabel = partialReport.TotalSumLabel;

            ArialBold.Size = 11;
            var totalSumLabelSize = PdfTextEngine.MeasureString(totalSumLabel, ArialBold);

            resultHeight += totalSumLabelSize.Height * LineHeightMargin;
            resultHeight += totalSumLabelSize.Height * LineHeight;

            resultHeight += GetFatLineHeight();

            return resultHeight;
        }

        /// <summary>
        /// When WholePeriodReport is null, nothing is drawn and the height comes back unchanged.
        /// Otherwise it uses the same measure-then-break logic as the partial blocks, with
        /// isWholePeriod true so the header shows the overall report range.
        /// </summary>
        private double AddWholePeriodReport(double usedHeight)
        {
            if (ReportData.WholePeriodReport != null)
            {
                if (!ExistsSpaceOnPage(usedHeight,
                    GetPartialReportHeight(ReportData.WholePeriodReport, true) + PartialReportSpacing))
                {
                    usedHeight = AddPage();
                }

                usedHeight = AddPartialReport(usedHeight, ReportData.WholePeriodReport, true) + PartialReportSpacing;
            }

            return usedHeight;
        }

        /// <summary>
        /// Draws the VAT summary inside a rectangle. The top Y is remembered and the content is
        /// inset by the border width and VatReportSpacing. Once the rows are done, the rectangle is
        /// drawn from the remembered Y down to the final height, which lets the box height follow
        /// the content. When PrintableVats is null the section is skipped, though the returned
        /// height still includes one border width.
        /// </summary>
        protected double AddVatReport(double usedHeight)
        {
            if (ReportData.PrintableVats != null)
            {
                if (!ExistsSpaceOnPage(usedHeight, GetVatReportHeight()))
                {
                    usedHeight = AddPage();
                }

                var reportTopY = usedHeight;

                usedHeight += PdfRendererConstants.LightBlackLine.Width + VatReportSpacing;

                usedHeight = AddVatReportHeadline(usedHeight);

                // The header measures and returns the column widths, so the rows line up under
                // their labels.
                usedHeight = AddVatReportHeader(usedHeight, out var firstColWidth, out var secondColWidth);

                usedHeight = AddVatRows(usedHeight, firstColWidth, secondColWidth, ReportData.PrintableVats);

                usedHeight += VatReportSpacing;

                PdfPage.Graphics.DrawRectangle(PdfRendererConstants.LightBlackLine, AbsoluteSideContentPadding, reportTopY, PdfPage.Width - 2 * AbsoluteSideContentPadding, usedHeight - reportTopY);
            }

            return usedHeight + PdfRendererConstants.LightBlackLine.Width;
        }

        /// <summary>
        /// Counts a border-and-gap at the top and at the bottom, each taken as the rule height plus
        /// VatReportSpacing, with the headline, header and row heights in between. It reads
        /// PrintableVats directly; within AddVatReport it runs only after the null check.
        /// </summary>
        protected double GetVatReportHeight()
        {
            var resultHeight = 0d;
            var lineAndGapSize = GetLineHeight() + VatReportSpacing;

            resultHeight += lineAndGapSize;

            resultHeight += GetVatReportHeadlineHeight();

            resultHeight += GetVatReportHeaderHeight();

            resultHeight += GetVatRowsHeight(ReportData.PrintableVats);

            resultHeight += lineAndGapSize;

            return resultHeight;
        }
        
        /// <summary>
        /// Writes the localized recapitulation title, formatted with the currency symbol, in 8‑pt
        /// regular text. It is indented by the border width plus spacing and advances by twice its
        /// height.
        /// </summary>
        protected double AddVatReportHeadline(double usedHeight)
        {
            var headline = string.Format(GetLocalizedString("VatRecapitulationInHomeCurrencyLabel"), PdfStrings.CzechCurrencySymbol);

            Arial.Size = 8;
            var headlineSize = PdfTextEngine.MeasureString(headline, Arial);

            StringApperance.Font = Arial;

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            StringLayout.X = AbsoluteSideContentPadding + PdfRendererConstants.LightBlackLine.Width + VatReportSpacing;
            StringLayout.Y = usedHeight;
            StringLayout.Width = headlineSize.Width;
            StringLayout.Height = headlineSize.Height;

            PdfPage.Graphics.DrawString(headline, StringApperance, StringLayout);

            usedHeight += headlineSize.Height * VatHeadlineLineHeight;
            
            return usedHeight;
        }

        protected double GetVatReportHeadlineHeight()
        {
            var headline = string.Format(GetLocalizedString("VatRecapitulationInHomeCurrencyLabel"), PdfStrings.CzechCurrencySymbol);

            Arial.Size = 8;
            var headlineSize = PdfTextEngine.MeasureString(headline, Arial);

            return headlineSize.Height * VatHeadlineLineHeight;
        }

        /// <summary>
        /// The first column is exactly as wide as the VAT-rate label. The rest of the inner width,
        /// after insetting both sides by padding, border width and spacing, is split into three
        /// equal columns returned as third, with the base, VAT and total-with-VAT labels
        /// right-aligned in them. For example, an inner width of 500 and a label 40 wide give third
        /// = 460 / 3 ≈ 153.33.
        /// </summary>
        protected double AddVatReportHeader(double usedHeight, out double firstColWidth, out double third)
        {
            var vatRateLabel = GetLocalizedString("VatRateLabel");

            Arial.Size = 8;
            var vatRateLabelSize = PdfTextEngine.MeasureString(vatRateLabel, Arial);
            firstColWidth = vatRateLabelSize.Width;

            StringApperance.Font = Arial;

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            StringLayout.X = AbsoluteSideContentPadding + PdfRendererConstants.LightBlackLine.Width + VatReportSpacing;
            StringLayout.Y = usedHeight;
            StringLayout.Width = vatRateLabelSize.Width;
            StringLayout.Height = vatRateLabelSize.Height;

            PdfPage.Graphics.DrawString(vatRateLabel, StringApperance, StringLayout);

            third = (PdfPage.Width - 2 * (AbsoluteSideContentPadding + PdfRendererConstants.LightBlackLine.Width + VatReportSpacing) - firstColWidth) / 3;

            var baseLabel = string.Format(GetLocalizedString("BaseInHomeCurrencyLabel"), PdfStrings.CzechCurrencySymbol);
            var baseLabelSize = PdfTextEngine.MeasureString(baseLabel, Arial);

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = AbsoluteSideContentPadding + PdfRendererConstants.LightBlackLine.Width + VatReportSpacing + firstColWidth;
            StringLayout.Width = third;
            StringLayout.Height = baseLabelSize.Height;

            PdfPage.Graphics.DrawString(baseLabel, StringApperance, StringLayout);

            var vatLabel = string.Format(GetLocalizedString("VatInHomeCurrencyLabel"), PdfStrings.CzechCurrencySymbol);
            var vatLabelSize = PdfTextEngine.MeasureString(vatLabel, Arial);

            StringLayout.X = AbsoluteSideContentPadding + PdfRendererConstants.LightBlackLine.Width + VatReportSpacing + firstColWidth + third;
            StringLayout.Height = vatLabelSize.Height;

            PdfPage.Graphics.DrawString(vatLabel, StringApperance, StringLayout);

            var priceWithVatLabel = string.Format(GetLocalizedString("TotalPriceWithVatInHomeCurrencyLabel"), PdfStrings.CzechCurrencySymbol);
            var priceWithVatLabelSize = PdfTextEngine.MeasureString(priceWithVatLabel, Arial);
            
            StringLayout.X = AbsoluteSideContentPadding + PdfRendererConstants.LightBlackLine.Width + VatReportSpacing + firstColWidth + 2 * third;
            StringLayout.Height = priceWithVatLabelSize.Height;

            PdfPage.Graphics.DrawString(priceWithVatLabel, StringApperance, StringLayout);
            
            // The row height comes from the VAT-rate label only, matching
            // GetVatReportHeaderHeight.
            usedHeight += vatRateLabelSize.Height * LineHeight;

            return usedHeight;
        }

        protected double GetVatReportHeaderHeight()
        {
            var vatRateLabel = GetLocalizedString("VatRateLabel");

            Arial.Size = 8;
            var vatRateLabelSize = PdfTextEngine.MeasureString(vatRateLabel, Arial);

            return vatRateLabelSize.Height * LineHeight;
        }

        /// <summary>
        /// Writes one row per VAT entry, with the VAT name right-aligned within the first column
        /// under the rate label. The font is not set here, so the rows rely on StringApperance.Font
        /// still being the regular Arial set by AddVatReportHeader. The last column is computed as
        /// AmountWithoutVat plus Vat, so 100.00 and 21.00 give 121.00.
        /// </summary>
        protected double AddVatRows(double usedHeight, double firstColWidth, double third, List<PrintableVat> printableVats)
        {
            foreach (var printableVat in printableVats)
            {
                var vatName = printableVat.VatName;

                Arial.Size = 8;
                var vatNameSize = PdfTextEngine.MeasureString(vatName, Arial);

                StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
                StringLayout.X = AbsoluteSideContentPadding + PdfRendererConstants.LightBlackLine.Width + VatReportSpacing;
                StringLayout.Y = usedHeight;
                StringLayout.Width = firstColWidth;
                StringLayout.Height = vatNameSize.Height;

                PdfPage.Graphics.DrawString(vatName, StringApperance, StringLayout);

                var amountWithoutVat = printableVat.AmountWithoutVat.ToString("N2");
                var amountWithoutVatSize = PdfTextEngine.MeasureString(amountWithoutVat, Arial);
                
                StringLayout.X = AbsoluteSideContentPadding + PdfRendererConstants.LightBlackLine.Width + VatReportSpacing + firstColWidth;
                StringLayout.Width = third;
                StringLayout.Height = amountWithoutVatSize.Height;

                PdfPage.Graphics.DrawString(amountWithoutVat, StringApperance, StringLayout);

                var vat = printableVat.Vat.ToString("N2");
                var vatSize = PdfTextEngine.MeasureString(vat, Arial);

                StringLayout.X = AbsoluteSideContentPadding + PdfRendererConstants.LightBlackLine.Width + VatReportSpacing + firstColWidth + third;
                StringLayout.Height = vatSize.Height;

                PdfPage.Graphics.DrawString(vat, StringApperance, StringLayout);

                var price = (printableVat.AmountWithoutVat + printableVat.Vat).ToString("N2");
                var priceSize = PdfTextEngine.MeasureString(price, Arial);

                StringLayout.X = AbsoluteSideContentPadding + PdfRendererConstants.LightBlackLine.Width + VatReportSpacing + firstColWidth + 2 * third;
                StringLayout.Height = priceSize.Height;

                PdfPage.Graphics.DrawString(price, StringApperance, StringLayout);

                usedHeight += vatNameSize.Height * LineHeight;
            }

            return usedHeight;
        }
        
        /// <summary>
        /// Sum of each VAT name's 8‑pt height times LineHeight, matching the advance per row in
        /// AddVatRows.
        /// </summary>
        protected double GetVatRowsHeight(List<PrintableVat> printableVats)
        {
            var resultHeight = 0d;

            foreach (var printableVat in printableVats)
            {
                var vatName = printableVat.VatName;

                Arial.Size = 8;
                var vatNameSize = PdfTextEngine.MeasureString(vatName, Arial);
                
                resultHeight += vatNameSize.Height * LineHeight;
            }

            return resultHeight;
        }
    }
}
