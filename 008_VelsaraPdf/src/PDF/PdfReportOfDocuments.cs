/*
 * Lays out a PDF report listing documents in nine columns, grouped by currency, with a
 * per-currency summary after each group and a grand summary box at the end. GenerateContent drives
 * the page body: a column header row, then PrintReportData for every currency group, then
 * PrintRecapitulationByDocument on the same or a new page. All drawing shares the inherited
 * StringLayout, StringApperance and the Arial/ArialBold fonts. Each column setter overwrites X,
 * Width and alignment, and callers set Y and Height themselves, so the order of those assignments
 * decides where text lands. Column geometry is recomputed from the page width in InitPage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Extensions;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Extensions;
using Velsara.Pdf.Model.ReportOfDocuments;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf.PDF
{
    /// <summary>
    /// Report renderer for ReportOfDocumentsModel that overrides the base layout's page setup,
    /// header lines, footer and space check, and adds its own table and summary drawing.
    /// </summary>
    public class PdfReportOfDocuments : PdfReportLayoutBase<ReportOfDocumentsModel>
    {
        /// <summary>
        /// Gap between the summary box border and its contents; it also moves the box left and
        /// right of the side padding by the same amount.
        /// </summary>
        private const float RectangleMargin = 10.4f;
        /// <summary>
        /// Left X of each of the nine table columns despite the "Row" names; filled in by InitPage
        /// and read only by the SetDrawing...Column methods.
        /// </summary>
        private double firstRowAbsolutePositionX;
        private double secondRowAbsolutePositionX;
        private double thirdRowAbsolutePositionX;
        private double fourthRowAbsolutePositionX;
        private double fifthRowAbsolutePositionX;
        private double sixthRowAbsolutePositionX;
        private double seventhRowAbsolutePositionX;
        private double eigthRowAbsolutePositionX;
        private double ninthRowAbsolutePositionX;
        /// <summary>
        /// Width of each of the nine columns, also set in InitPage as a fraction of the page width.
        /// </summary>
        private double firstRowWidth;
        private double secondRowWidth;
        private double thirdRowWidth;
        private double fourthRowWidth;
        private double fifthRowWidth;
        private double sixthRowWidth;
        private double seventhRowWidth;
        private double eigthRowWidth;
        private double ninthRowWidth;
        /// <summary>
        /// Point size used for the column header row and for both summary blocks.
        /// </summary>
        private const double RecapitulationFontSize = 8.0;

        /// <summary>
        /// Passes an empty string as the base class's third argument and takes the culture for
        /// formatting from the report model.
        /// </summary>
        public PdfReportOfDocuments(ReportOfDocumentsModel reportData, Dictionary<string, object> context, LanguageTypeEnum language) : base(reportData, context, String.Empty, language) => PdfCultureInfo = reportData.CultureInfo;

        /// <summary>
        /// Runs the base page setup first so PdfPage exists, then derives column geometry from its
        /// width; the base result is passed back unchanged.
        /// </summary>
        protected override double InitPage()
        {
            var newHeight = base.InitPage();

            // Widths are fractions of the page width, e.g. for a page 600 wide the third column
            // gets 84 and the eighth 42.
            firstRowWidth = 0.1 * PdfPage.Width;
            secondRowWidth = 0.1 * PdfPage.Width;
            thirdRowWidth = 0.14 * PdfPage.Width;
            fourthRowWidth = 0.1 * PdfPage.Width;
            fifthRowWidth = 0.1 * PdfPage.Width;
            sixthRowWidth = 0.1 * PdfPage.Width;
            seventhRowWidth = 0.1 * PdfPage.Width;
            eigthRowWidth = 0.07 * PdfPage.Width;
            ninthRowWidth = 0.10 * PdfPage.Width;

            // Only the ninth column hangs off the right padding; the others start at fixed
            // fractions, e.g. on a 600-wide page the fourth starts at 228 and, being 60 wide and
            // right-aligned, its numbers end at 288.
            ninthRowAbsolutePositionX = PdfPage.Width - AbsoluteSidePadding - ninthRowWidth;
            eigthRowAbsolutePositionX = 0.8f * PdfPage.Width;
            seventhRowAbsolutePositionX = 0.72f * PdfPage.Width;
            sixthRowAbsolutePositionX = 0.62f * PdfPage.Width;
            fifthRowAbsolutePositionX = 0.50 * PdfPage.Width;
            fourthRowAbsolutePositionX = 0.38f * PdfPage.Width;
            thirdRowAbsolutePositionX = 0.25 * PdfPage.Width;
            secondRowAbsolutePositionX = 0.15 * PdfPage.Width;
            // The first column alone starts at the side padding, so the left margin follows
            // AbsoluteSidePadding while the middle columns do not.
            firstRowAbsolutePositionX = AbsoluteSidePadding;

            return newHeight;
        }

        /// <summary>
        /// Chooses the report title key from the document type: FV gets the invoice title and every
        /// other type gets the advance-invoice title.
        /// </summary>
        protected override void InitAdditionalReportData()
        {
            var name = ReportData.DocumentType == DocumentTypeEnum.FV
                 ? "ReportOfDocumentsNameInvoices"
                 : "ReportOfDocumentsNameAdvanceInvoices";

            ReportData.ReportName = GetLocalizedString(name);
        }

        /// <summary>
        /// Each step returns the Y it ended at and the next step starts there; before the grand
        /// summary the space check uses the fixed estimate from GetRecapitulationByDocumentHeight
        /// and moves to a new page if it does not fit.
        /// </summary>
        protected override double GenerateContent(double usedHeightOfPage)
        {
            var usedheight = PrintHeaderForReportData(usedHeightOfPage);
            usedheight = PrintReportData(usedheight);
            if (!ExistsSpaceOnPage(usedheight, GetRecapitulationByDocumentHeight()))
                usedheight = AddPage();
            return PrintRecapitulationByDocument(usedheight);
        }

        /// <summary>
        /// Draws the company name, a centred identification label and the print date on one line;
        /// the returned height depends only on the company name's measured height.
        /// </summary>
        protected override double AddIdentificationLine(double usedHeight)
        {
            var dimensions = PrintCompanyName(usedHeight);

            // PrintTime measures with Arial, so the appearance font is switched to Arial here to
            // draw with the same font it measured.
            StringApperance.Font = Arial;
            PrintIdentificationLabel(PdfPage.Width / 2.0);
            PrintTime();
            var text = string.Empty; ;
            var rmaxmsgSize = PdfTextEngine.MeasureString(text, Arial);
            StringLayout.X = PdfPage.Width - AbsoluteSidePadding - rmaxmsgSize.Width;
            StringLayout.Width = rmaxmsgSize.Width;
            StringLayout.Height = rmaxmsgSize.Height;
            PdfPage.Graphics.DrawString(text, StringApperance, StringLayout);

            // Moves down by the company name height times HeadlineLineHeight.
            return usedHeight + dimensions.Height * HeadlineLineHeight;
        }

        /// <summary>
        /// Draws the report name and then the page number; the page number does not move Y, so only
        /// PrintReportName's height is returned.
        /// </summary>
        protected override double AddHeadline(double usedheight)
        {

            usedheight = PrintReportName(usedheight);
            PrintPageNumber();
            return usedheight;
        }

        /// <summary>
        /// Numbers the page with the document's page count at the moment of the call, e.g. "3"
        /// while three pages exist, and shows no total page count.
        /// </summary>
        protected override void PrintPageNumber()
        {
            var text = $"{GetLocalizedString("PageLabel")} {PdfFixedDocument.Pages.Count}";

            // Changing Arial.Size changes the shared font, so text drawn later with Arial stays at
            // 9 points until another method sets a new size.
            Arial.Size = 9.0;
            var textSizeDescription = PdfTextEngine.MeasureString(text, Arial);

            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // X is placed so the measured text ends exactly at the right padding; right alignment
            // inside a box of the same width changes nothing visible.
            StringLayout.X = PdfPage.Width - AbsoluteSidePadding - textSizeDescription.Width;
            StringLayout.Width = textSizeDescription.Width;
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawString(text, StringApperance, StringLayout);
        }

        /// <summary>
        /// Prints the local current date, not the time, right-aligned against the side padding,
        /// using whatever font StringApperance holds at the call.
        /// </summary>
        protected override void PrintTime()
        {
            var text = GetLocalizedString("PrintDateLabel") + " " + DateTime.Now.ToString("dd.MM.yyyy");
            var textSizeDescription = PdfTextEngine.MeasureString(text, Arial);

            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = PdfPage.Width - AbsoluteSidePadding - textSizeDescription.Width;
            StringLayout.Width = textSizeDescription.Width;
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawString(text, StringApperance, StringLayout);
        }

        /// <summary>
        /// Draws the nine column titles on one baseline at usedheight, then a thin rule under them,
        /// and returns the Y just under that rule.
        /// </summary>
        private double PrintHeaderForReportData(double usedheight)
        {
            #region "1. column"

            // The header row sets font size, font and vertical centring once; the column setters
            // later only change X, Width and horizontal alignment, so these stay in force for all
            // nine titles.
            Arial.Size = RecapitulationFontSize;
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            SetDrawingFirstColumn();
            var text = GetLocalizedString("ReportOfDoucmentDateTitle");
            // Y is set once here and shared by all nine titles; only Height changes per title.
            StringLayout.Y = usedheight;
            var textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, Arial);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            #endregion

            #region "2.column"
            SetDrawingSecondColumn();
            text = GetLocalizedString("ReportOfDoucmentNumberTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, Arial);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            #endregion

            #region "3.column"
            SetDrawingThirdColumn();
            text = GetLocalizedString("ReportOfDoucmentCustomerTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, Arial);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            #endregion

            #region "4.olumn"
            SetDrawingFourthColumn();
            text = GetLocalizedString("ReportOfDoucmentTotalPriceTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, Arial);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            #endregion

            #region "5.column"
            SetDrawingFifthColumn();
            text = GetLocalizedString("ReportOfDoucmentTotalVatTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, Arial);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            #endregion

            #region "6.column"
            SetDrawingSixththColumn();
            text = GetLocalizedString("ReportOfDoucmentAmountToPayTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, Arial);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            #endregion

            #region "7.column"
            SetDrawingSeventhColumn();
            text = GetLocalizedString("ReportOfDoucmentDateDueTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, Arial);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            #endregion

            #region "8 .column"
            SetDrawingEigthColumn();
            text = GetLocalizedString("ReportOfDoucmentStateTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, Arial);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            #endregion

            #region "9. column"
            SetDrawingNinthColumn();
            text = GetLocalizedString("ReportOfDoucmentLiquidationDateTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, Arial);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            #endregion

            // The rule sits 3 units below the ninth title's height; taller wrapped titles in other
            // columns are not taken into account.
            PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, AbsoluteSidePadding,
                StringLayout.Y + textSizeDescription.Height + 3.0,
                PdfPage.Width - AbsoluteSidePadding,
                StringLayout.Y + textSizeDescription.Height + 3.0);

            return StringLayout.Y + textSizeDescription.Height + 3.0;
        }

        /// <summary>
        /// Prints one block per currency: a bold currency heading, one row per document, a rule and
        /// that currency's summary. With no documents the loop is skipped and usedHeight comes back
        /// unchanged.
        /// </summary>
        private double PrintReportData(double usedHeight)
        {
            StringApperance.Font = Arial;

            // Ordering by "key differs from home currency" puts false first, so the home-currency
            // group comes first and the rest follow in key order, e.g. keys EUR, CZK, USD with
            // home CZK print as CZK, EUR, USD.
            foreach (IGrouping<string, ReportOfDocumentModel> group in ReportData.Documents.GroupBy(x => x.CurrencySymbol).OrderBy(o => o.Key != HomeCurrencySymbol).ThenBy(x => x.Key))
            {
                // Leaves a 10-unit gap above each currency block; for later groups usedHeight is
                // the bottom of the previous group's summary.
                StringLayout.Y = usedHeight + 10.0;

                var currency = group.Key;
                // The first document of the group decides whether that group's summary sums
                // home-currency or foreign-currency amounts for all of its documents.
                var isRecapitulationInHomeCurrency = !group.First().IsDocumentInForeignCurrency;

                ArialBold.Size = 9.0;
                StringApperance.Font = ArialBold;
                SetDrawingFirstColumn();
                var text = GetLocalizedString("ReportOfDocumentsCurrencyTitle") + " " + currency;
                // The heading gets the full page width so a long localized title plus the symbol
                // is not squeezed into the first column.
                var textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, Arial);
                StringLayout.Height = textSizeDescription.Height;
                StringLayout.Width = PdfPage.Width;
                PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
                // The rows begin one line below the heading.
                StringLayout.Y += textSizeDescription.Height * LineHeight;

                // Every cell of a row shares StringLayout.Y; each cell is measured, given that
                // height and drawn through DrawTextAndCheckPageOverflow.
                foreach (var item in group)
                {
                    StringApperance.Font = Arial;
                    SetDrawingFirstColumn();
                    var text1 = item.Date.ToString("dd.MM.yyyy");
                    textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text1, StringApperance.Font);
                    StringLayout.Height = textSizeDescription.Height;
                    DrawTextAndCheckPageOverflow(text1, textSizeDescription);
                    // Row height starts from the date cell and is later raised by the customer and
                    // liquidation cells only.
                    var rowHeight = textSizeDescription.Height;

                    SetDrawingSecondColumn();
                    string text2 = item.DocumentNumber;
                    textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text2, StringApperance.Font);
                    StringLayout.Height = textSizeDescription.Height;
                    DrawTextAndCheckPageOverflow(text2, textSizeDescription);

                    SetDrawingThirdColumn();
                    // The wrap must follow SetDrawingThirdColumn because it reads
                    // StringLayout.Width; wrapping 5 units narrower than the column keeps the name
                    // off the next column's edge and can make the cell several lines tall.
                    var text3 = BasicPdfRenderer.WrapString(item.CustomerName, StringApperance.Font, StringLayout.Width - 5.0);
                    textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text3, StringApperance.Font);
                    StringLayout.Height = textSizeDescription.Height;
                    DrawTextAndCheckPageOverflow(text3, textSizeDescription);
                    // A wrapped customer name of two lines doubles the row's height, so the next
                    // row is pushed down accordingly.
                    rowHeight = Math.Max(rowHeight, textSizeDescription.Height);

                    SetDrawingFourthColumn();
                    // Each row shows the amount in its own document's currency view, chosen per
                    // document by IsDocumentInForeignCurrency, and formatted with two decimals and
                    // group separators.
                    string text4 = (!item.IsDocumentInForeignCurrency ? item.TotalPriceWithVatInHomeCurrency : item.TotalPriceWithVatInForeignCurrency).ToString("N2");
                    textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text4, StringApperance.Font);
                    StringLayout.Height = textSizeDescription.Height;
                    DrawTextAndCheckPageOverflow(text4, textSizeDescription);

                    SetDrawingFifthColumn();
                    string text5 = (!item.IsDocumentInForeignCurrency ? item.TotalVatInHomeCurrency : item.TotalVatInForeignCurrency).ToString("N2");
                    textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text5, StringApperance.Font);
                    StringLayout.Height = textSizeDescription.Height;
                    DrawTextAndCheckPageOverflow(text5, textSizeDescription);

                    SetDrawingSixththColumn();
                    string text6 = (!item.IsDocumentInForeignCurrency ? item.AmountToPayInHomeCurrency : item.AmountToPayInForeignCurrency).ToString("N2");
                    textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text6, StringApperance.Font);
                    StringLayout.Height = textSizeDescription.Height;
                    DrawTextAndCheckPageOverflow(text6, textSizeDescription);

                    SetDrawingSeventhColumn();
                    string text7 = item.DateDue.ToString("dd.MM.yyyy");
                    textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text7, StringApperance.Font);
                    StringLayout.Height = textSizeDescription.Height;
                    DrawTextAndCheckPageOverflow(text7, textSizeDescription);

                    SetDrawingEigthColumn();
                    string text8 = item.DocumentDemandPaymentStatus.GetDescription();
                    textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text8, StringApperance.Font);
                    StringLayout.Height = textSizeDescription.Height;
                    DrawTextAndCheckPageOverflow(text8, textSizeDescription);

                    SetDrawingNinthColumn();
                    // Text9 is null when LiquidationDate has no value.
                    string text9 = item.LiquidationDate?.ToString("dd.MM.yyyy");
                    textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text9, StringApperance.Font);
                    StringLayout.Height = textSizeDescription.Height;
                    DrawTextAndCheckPageOverflow(text9, textSizeDescription);
                    // Taking the maximum with the liquidation cell lets that column also raise the
                    // row height.
                    rowHeight = Math.Max(rowHeight, textSizeDescription.Height);

                    // Moves down by the tallest of the three tracked cells times LineHeight.
                    StringLayout.Y += rowHeight * LineHeight;
                }

                // Checks the fixed summary estimate against the space above the footer line and
                // starts the summary on a new page when it does not fit.
                if (!ExistsSpaceOnPage(StringLayout.Y, GetRecapitualitionHeight()))
                    StringLayout.Y = AddPage();

                // A separator rule is drawn between the last row and the summary, 10 units above
                // the summary text.
                AddLine(StringLayout.Y, AbsoluteSidePadding);

                StringLayout.Y += 10;

                // The summary's returned bottom becomes usedHeight, so the next currency block or
                // the caller continues below it.
                usedHeight = PrintRecapitualition(StringLayout.Y, group.ToList(), isRecapitulationInHomeCurrency, currency);
            }
            return usedHeight;
        }

        /// <summary>
        /// Draws two summary lines at usedHeight: the count and sums over all documents in the
        /// list, then the count and sums over those past due. Returns the Y below the second line
        /// and leaves StringLayout.Y there for callers.
        /// </summary>
        private double PrintRecapitualition(double usedHeight, List<ReportOfDocumentModel> groupByCurrency, bool isRecapitulationInHomeCurrency, string currency)
        {
            ArialBold.Size = RecapitulationFontSize;
            StringLayout.Y = usedHeight;
            // Past due means DateDue earlier than the current moment, so a document due at
            // midnight today already counts once the day has begun.
            var tooLate = groupByCurrency.Where(x => x.DateDue < DateTime.Now).ToList();

            StringApperance.Font = ArialBold;
            SetDrawingFirstColumn();
            var text = GetLocalizedString("ReportOfDocumentsCountDocumentsTitle");
            var textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            // The label is laid out at its own measured width, so a long label can extend beyond
            // the first column into the second.
            StringLayout.Width = textSizeDescription.Width;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);

            SetDrawingSecondColumn();
            // The column setter sets left alignment, so right alignment is set afterwards to push
            // the count to the second column's right edge.
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            string text1 = groupByCurrency.Count.ToString();
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text1, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text1, StringApperance, StringLayout);

            SetDrawingThirdColumn();
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.Width = thirdRowWidth;
            var text2 = GetLocalizedString("ReportOfDocumentsWorthTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text2, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text2, StringApperance, StringLayout);

            SetDrawingFourthColumn();
            // Sums take the currency side chosen by isRecapitulationInHomeCurrency for the whole
            // list rather than per document as the rows do.
            string text3 = ((isRecapitulationInHomeCurrency ? groupByCurrency.Sum(x => x.TotalPriceWithVatInHomeCurrency) : groupByCurrency.Sum(x => x.TotalPriceWithVatInForeignCurrency))).ToString("N2");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text3, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text3, StringApperance, StringLayout);
            // PrintCurrency relies on the X and Width just set by SetDrawingFourthColumn, so it
            // must run before the next column setter.
            PrintCurrency(currency);

            SetDrawingFifthColumn();
            string text4 = ((isRecapitulationInHomeCurrency ? groupByCurrency.Sum(x => x.TotalVatInHomeCurrency) : groupByCurrency.Sum(x => x.TotalVatInForeignCurrency))).ToString("N2");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text4, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text4, StringApperance, StringLayout);
            PrintCurrency(currency);

            SetDrawingSixththColumn();
            string text5 = ((isRecapitulationInHomeCurrency ? groupByCurrency.Sum(x => x.AmountToPayInHomeCurrency) : groupByCurrency.Sum(x => x.AmountToPayInForeignCurrency))).ToString("N2");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text5, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text5, StringApperance, StringLayout);
            PrintCurrency(currency);

            // Po době splatnosti
            SetDrawingFirstColumn();
            // The second line starts one line below, using the height of the last measured amount
            // times LineHeight.
            StringLayout.Y += textSizeDescription.Height * LineHeight;
            var text6 = GetLocalizedString("ReportOfDocumentsAfterDateDueTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text6, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            StringLayout.Width = textSizeDescription.Width;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text6, StringApperance, StringLayout);

            SetDrawingSecondColumn();
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            string text7 = tooLate.Count.ToString();
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text7, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text7, StringApperance, StringLayout);

            SetDrawingThirdColumn();
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.Width = thirdRowWidth;
            // Reuses the same "worth" label text as the first summary line.
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text2, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text2, StringApperance, StringLayout);

            SetDrawingFourthColumn();
            string text8 = ((isRecapitulationInHomeCurrency ? tooLate.Sum(x => x.TotalPriceWithVatInHomeCurrency) : tooLate.Sum(x => x.TotalPriceWithVatInForeignCurrency))).ToString("N2") ?? "";
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text8, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text8, StringApperance, StringLayout);
            PrintCurrency(currency);

            SetDrawingFifthColumn();
            string text9 = ((isRecapitulationInHomeCurrency ? tooLate.Sum(x => x.TotalVatInHomeCurrency) : tooLate.Sum(x => x.TotalVatInForeignCurrency))).ToString("N2") ?? "";
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text9, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text9, StringApperance, StringLayout);
            PrintCurrency(currency);

            SetDrawingSixththColumn();
            string text10 = ((isRecapitulationInHomeCurrency ? tooLate.Sum(x => x.AmountToPayInHomeCurrency) : tooLate.Sum(x => x.AmountToPayInForeignCurrency))).ToString("N2") ?? "";
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text10, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text10, StringApperance, StringLayout);
            PrintCurrency(currency);

            // Adds one text height without LineHeight, so the returned Y is the bottom of the
            // second line.
            StringLayout.Y += textSizeDescription.Height;
            return StringLayout.Y;
        }

        /// <summary>
        /// Fixed estimate of two summary lines at the summary font size with 1.3 spacing: 8 × 2 ×
        /// 1.3 = 20.8. It is used only for page-break decisions and is not measured from the text.
        /// </summary>
        private double GetRecapitualitionHeight()
        {
            return RecapitulationFontSize * 2 * 1.3;
        }

        /// <summary>
        /// Draws the grand summary for all documents in the home currency inside a bordered box: a
        /// title row with column titles, then the two summary lines from PrintRecapitualition.
        /// </summary>
        private double PrintRecapitulationByDocument(double usedHeight)
        {
            ArialBold.Size = RecapitulationFontSize;
            // The box top is 10 below the table, and the text starts RectangleMargin further down
            // inside it.
            var y = usedHeight + 10.0;
            StringLayout.Y = y + RectangleMargin;

            SetDrawingFirstColumn();
            StringApperance.Font = ArialBold;
            var text = GetLocalizedString("ReportOfDocumentsRecapitulation") + " " + HomeCurrencySymbol;
            var textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            StringLayout.Width = textSizeDescription.Width;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            SetDrawingFourthColumn();
            StringApperance.Font = Arial;
            var text6 = GetLocalizedString("ReportOfDoucmentTotalPriceTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text6, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text6, StringApperance, StringLayout);

            SetDrawingFifthColumn();
            var text7 = GetLocalizedString("ReportOfDoucmentTotalVatTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text7, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text7, StringApperance, StringLayout);
            SetDrawingSixththColumn();
            var text8 = GetLocalizedString("ReportOfDoucmentAmountToPayTitle");
            textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text8, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text8, StringApperance, StringLayout);

            // Passing true sums home-currency amounts of every document, including those issued in
            // a foreign currency, and labels the sums with the home currency symbol.
            PrintRecapitualition(StringLayout.Y + textSizeDescription.Height * LineHeight, ReportData.Documents, true, HomeCurrencySymbol);

            // Drawn after the text so its height can use StringLayout.Y, which
            // PrintRecapitualition leaves at the bottom of its second line; the box spans the
            // padding widened by RectangleMargin on each side.
            PdfPage.Graphics.DrawRectangle(PdfRendererConstants.LightBlackLine, AbsoluteSidePadding - RectangleMargin, y, PdfPage.Width - 2 * (AbsoluteSidePadding - RectangleMargin), StringLayout.Y - y + RectangleMargin);
            // Returns the height it was given, not the bottom of the box.
            return usedHeight;
        }

        /// <summary>
        /// Estimate for the grand summary block: the two-line estimate plus top and bottom margins
        /// plus 10.4, about 20.8 + 20.8 + 10.4 = 52.
        /// </summary>
        private double GetRecapitulationByDocumentHeight()
        {
            return GetRecapitualitionHeight() + RectangleMargin * 2 + 10.4;
        }

        /// <summary>
        /// Content fits when its bottom stays at or above PdfPage.Height - AbsoluteTopPadding,
        /// which is where AddFooter draws its rule, so content never runs into the footer.
        /// </summary>
        protected override bool ExistsSpaceOnPage(double usedHeight, double newContentHeight)
        {
            return (usedHeight + newContentHeight) <= (PdfPage.Height - AbsoluteTopPadding);
        }

        protected override double AddFooter()
        {
            // Sets Arial to 9 points but measures and draws with StringApperance.Font, which is
            // whatever font the last drawing step left there.
            Arial.Size = 9.0;
            AddFatLine(PdfPage.Height - AbsoluteTopPadding, AbsoluteSidePadding);
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            StringLayout.X = AbsoluteSidePadding;
            // The footer text starts 3 units below the rule at the footer line.
            StringLayout.Y = PdfPage.Height - AbsoluteTopPadding + 3.0;
            var text = GetLocalizedString("ReportOfDocumentsStateTitle");
            var textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(text, StringApperance.Font);
            StringLayout.Height = textSizeDescription.Height;
            StringLayout.Width = textSizeDescription.Width;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
            return AbsoluteTopPadding;
        }

        #region Drawing methods

        /// <summary>
        /// The three setters for the first three columns left-align, and those for columns four to
        /// nine right-align. Each overwrites X, Width and alignment on the shared StringLayout, so
        /// any custom alignment or width must be set after calling one.
        /// </summary>
        private void SetDrawingFirstColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.X = firstRowAbsolutePositionX;
            StringLayout.Width = firstRowWidth;
        }

        private void SetDrawingSecondColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.X = secondRowAbsolutePositionX;
            StringLayout.Width = secondRowWidth;
        }

        private void SetDrawingThirdColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.X = thirdRowAbsolutePositionX;
            StringLayout.Width = thirdRowWidth;
        }

        private void SetDrawingFourthColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = fourthRowAbsolutePositionX;
            StringLayout.Width = fourthRowWidth;
        }

        private void SetDrawingFifthColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = fifthRowAbsolutePositionX;
            StringLayout.Width = fifthRowWidth;
        }

        private void SetDrawingSixththColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = sixthRowAbsolutePositionX;
            StringLayout.Width = sixthRowWidth;
        }

        private void SetDrawingSeventhColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = seventhRowAbsolutePositionX;
            StringLayout.Width = seventhRowWidth;
        }

        private void SetDrawingEigthColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = eigthRowAbsolutePositionX;
            StringLayout.Width = eigthRowWidth;
        }

        private void SetDrawingNinthColumn()
        {
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = ninthRowAbsolutePositionX;
            StringLayout.Width = ninthRowWidth;
        }

        /// <summary>
        /// Draws the currency symbol just right of the current cell: X moves to the cell's right
        /// edge plus 1.2, so a right-aligned amount in the fourth column is followed directly by
        /// its symbol. It leaves StringLayout shifted and left-aligned, and the next column setter
        /// resets that.
        /// </summary>
        private void PrintCurrency(string currency)
        {
            StringLayout.X += StringLayout.Width + 1.2;
            var textSizeDescription = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(currency, StringApperance.Font);
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.Width = textSizeDescription.Width;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(currency, StringApperance, StringLayout);
        }
        #endregion
    }
}
