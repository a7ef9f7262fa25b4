/*
 * Lays out a report page with a top header and a bottom footer, then lets a derived class fill the
 * space between them through GenerateContent. The constructor stores the data, culture and brush,
 * calls InitAdditionalReportData, then InitPage followed by GenerateContent. InitPage passes a
 * running Y through AddHeadline, AddIdentificationLine and a fat rule, then draws the footer at
 * fixed positions from the bottom. All drawing goes through the shared StringLayout,
 * StringApperance and the Arial and ArialBold fonts from PdfSet, so later steps often rely on
 * values that earlier steps left there. DrawTextAndCheckPageOverflow calls AddPage when the text
 * would enter the footer band.
 */
using Velsara.Common.Extensions;
using Velsara.Common.Models;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Extensions;
using System.Collections.Generic;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf.PDF
{
    public abstract class PdfReportLayoutBase<TReportData> : PdfSet
        where TReportData : ReportLayoutData
    {
        /// <summary>
        /// Gap added below the header rule and counted into the footer height.
        /// </summary>
        private const int PageHeaderSpacing = 10;
        /// <summary>
        /// Vertical gap between the two rules drawn by AddDoubleLine.
        /// </summary>
        private const int DoubleLineSpacing = 2;
        /// <summary>
        /// Multiplier applied to a measured text height to advance Y after header lines. For
        /// example, a height of 20 advances Y by 30.
        /// </summary>
        protected const double HeadlineLineHeight = 1.5;
        protected const double LineHeight = 1.3;
        protected const double SpaceBetweenLabels = 25;

        /// <summary>
        /// Fraction of the page width used by AbsoluteSideContentPadding. On a page 600 wide this
        /// gives 36.
        /// </summary>
        protected const float SideContentPadding = 0.06f;
        protected TReportData ReportData;

        private readonly string createdInLabel;

        /// <summary>
        /// InitAdditionalReportData and InitDocument run inside this constructor, so overrides of
        /// them and of GenerateContent execute before any derived constructor body.
        /// </summary>
        protected PdfReportLayoutBase(TReportData reportData, Dictionary<string, object> context, string createdInLabel, LanguageTypeEnum language)
            : base(context, language)
        {
            ReportData = reportData;
            this.createdInLabel = createdInLabel;
            PdfCultureInfo = ReportData.CultureInfo;
            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            InitAdditionalReportData();
            InitDocument();
        }

        /// <summary>
        ///     Since <see cref="TReportData" /> class is generic this method here gives user option to easily initialized some
        ///     additional
        ///     fields or generate some aggregations.
        ///     Called before any pdf-table generation.
        /// </summary>
        protected virtual void InitAdditionalReportData() { }

        /// <summary>
        ///     This method is called inside <see cref="InitDocument" />.
        ///     It should contain logic for generating content on document pdf.
        /// </summary>
        protected abstract double GenerateContent(double usedHeightOfPage);

        /// <summary>
        ///     Initialized document and goes page by page repeating table.
        /// </summary>
        private void InitDocument()
        {
            var usedHeightOfPage = InitPage();

            GenerateContent(usedHeightOfPage);
        }

        protected double AbsoluteSideContentPadding => PdfPage.Width * SideContentPadding;
        /// <summary>
        /// Y at which the footer text ends, mirroring the top padding from the bottom edge.
        /// </summary>
        public double AbsoluteBottomPadding => PdfPage.Height - AbsoluteTopPadding;

        /// <summary>
        ///     Adds new page to fixed docuemnt.
        /// </summary>
        protected virtual double AddPage()
        {
            return InitPage();
        }

        /// <summary>
        ///     Initialized PDF page setting like
        ///     page height, width...
        ///     Prints headline and footer
        /// </summary>
        protected virtual double InitPage()
        {
            // Create first page and basic information
            // (width,height,...)
            base.InitPage();

            // The header starts at the inherited top padding. Each step below draws its part and
            // returns the next free Y.
            var usedHeight = AbsoluteTopPadding;
            usedHeight = AddHeadline(usedHeight);
            usedHeight = AddIdentificationLine(usedHeight);
            // Add header line before inner table
            usedHeight = AddFatLine(usedHeight, AbsoluteSidePadding);
            usedHeight += PageHeaderSpacing;
            // Init new page - we can render footer now
            AddFooter();

            return usedHeight;
        }

        protected virtual double AddHeadline(double usedHeight)
        {
            return PrintReportName(usedHeight);
        }

        protected virtual double AddIdentificationLine(double usedHeight)
        {
            // Order matters here. PrintCompanyName leaves StringLayout.Y at usedHeight and the
            // vertical alignment at Bottom, and PrintPageNumber sets Arial size 9 and the X that
            // PrintTime offsets from. None of the later three sets Y themselves.
            var companySize = PrintCompanyName(usedHeight);
            PrintPageNumber();
            PrintTime();
            // The identification label starts 25 units to the right of the company name. For
            // example, a name width of 120 with a padding of 30 gives X 175.
            var positionX = companySize.Width + AbsoluteSidePadding + SpaceBetweenLabels;

            PrintIdentificationLabel(positionX);

            // Y advances by 1.5 times the company name height, so a height of 11 gives 16.5.
            return usedHeight + companySize.Height * HeadlineLineHeight;
        }

        protected PdfSize PrintCompanyName(double usedHeight)
        {
            ArialBold.Size = 9;
            // The company name is cut to fit a width of 150 at bold size 9. The size that is
            // returned describes the shortened text.
            var companyName = BasicPdfRenderer.ShortenText(ReportData.CompanyName, labelWidth: 150, labelFont: ArialBold, outputLabelSize: out var companySize);
            StringApperance.Font = ArialBold;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Bottom;
            StringLayout.X = AbsoluteSidePadding;
            StringLayout.Y = usedHeight;
            StringLayout.Width = companySize.Width;
            StringLayout.Height = companySize.Height;
            PdfPage.Graphics.DrawString(companyName, StringApperance, StringLayout);
            return companySize;
        }

        /// <summary>
        /// Right-aligns the page label to the side padding on the Y left by PrintCompanyName. The
        /// number is the page count at the time the header is drawn.
        /// </summary>
        protected virtual void PrintPageNumber()
        {
            // Draw page number in the header
            string pageNumberLabel = $"{GetLocalizedString("PageLabel")} {PdfFixedDocument.Pages.Count}";
            Arial.Size = 9;
            var labelSize = PdfTextEngine.MeasureString(pageNumberLabel, Arial);
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.X = PdfPage.Width - AbsoluteSidePadding - labelSize.Width;
            StringLayout.Width = labelSize.Width;
            StringLayout.Height = labelSize.Height;
            PdfPage.Graphics.DrawString(pageNumberLabel, StringApperance, StringLayout);
        }

        protected virtual void PrintTime()
        {
            // Draw current time in the header
            var currentTimeLabel = $"{GetLocalizedString("PrintTimeLabel")} {ReportData.CreationTime:dd.MM.yyyy HH:mm:ss}";
            var labelSize = PdfTextEngine.MeasureString(currentTimeLabel, Arial);
            // Places the time label to the left of the page number, 25 units apart. For example,
            // with a page label X of 530 and a time width of 120, X becomes 385. It also reuses
            // the Arial size 9 font set by PrintPageNumber.
            StringLayout.X += -labelSize.Width - SpaceBetweenLabels;
            StringLayout.Width = labelSize.Width;
            StringLayout.Height = labelSize.Height;
            PdfPage.Graphics.DrawString(currentTimeLabel, StringApperance, StringLayout);
        }

        protected void PrintIdentificationLabel(double positionX)
        {
            // Draw identification number in the header
            var identificationNumber = ReportData.IdentificationNumber.IsNullOrWhiteSpace() ? string.Empty : ReportData.IdentificationNumber;
            string identificationNumberLabel = GetLocalizedString("IdentificationNumberLabel") + " " + identificationNumber;
            var labelSize = PdfTextEngine.MeasureString(identificationNumberLabel, Arial);
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Center;
            StringLayout.X = positionX;
            StringLayout.Width = labelSize.Width;
            StringLayout.Height = labelSize.Height;
            PdfPage.Graphics.DrawString(identificationNumberLabel, StringApperance, StringLayout);
        }

        protected double PrintReportName(double usedHeight)
        {
            // Font an size of the reportname
            ArialBold.Size = 16;
            var reprotNameSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(ReportData.ReportName, ArialBold);
            StringApperance.Font = ArialBold;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            StringLayout.X = AbsoluteSidePadding;
            StringLayout.Y = usedHeight;
            StringLayout.Width = reprotNameSize.Width;
            StringLayout.Height = reprotNameSize.Height;
            // Main AddHeadline of the report
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(ReportData.ReportName, StringApperance, StringLayout);

            // Y advances by 1.5 times the name height, so a name 20 high moves Y from 30 to 60.
            return usedHeight + reprotNameSize.Height * HeadlineLineHeight;
        }

        /// <summary>
        ///     Adds footer to page -> page should be called before page number is correctly set and wont't be changed.
        /// </summary>
        protected virtual double AddFooter()
        {
            // Draw layout  footer PH company name
            Arial.Size = 9;
            var createdInLabelSize = PdfTextEngine.MeasureString(GetLocalizedString("FooterPHLabel"), Arial);
            StringApperance.Font = Arial;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Bottom;
            StringLayout.X = PdfPage.Width - AbsoluteSidePadding - createdInLabelSize.Width;
            // The label's bottom sits at the page height minus the top padding, which is
            // AbsoluteBottomPadding, with bottom alignment.
            StringLayout.Y = PdfPage.Height - AbsoluteTopPadding - createdInLabelSize.Height;
            StringLayout.Width = createdInLabelSize.Width;
            StringLayout.Height = createdInLabelSize.Height;
            PdfPage.Graphics.DrawString(GetLocalizedString("FooterPHLabel"), StringApperance, StringLayout);

            // The created-in label is left-aligned on the same baseline as the right-hand footer
            // label, and only when it is not null or empty.
            if (!string.IsNullOrEmpty(createdInLabel))
            {
                var footerLabelSize = PdfTextEngine.MeasureString(createdInLabel, Arial);
                StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
                StringLayout.X = AbsoluteSidePadding;
                StringLayout.Y = PdfPage.Height - AbsoluteTopPadding - footerLabelSize.Height;
                StringLayout.Width = footerLabelSize.Width;
                StringLayout.Height = footerLabelSize.Height;
                PdfPage.Graphics.DrawString(createdInLabel, StringApperance, StringLayout);
            }

            // Footer line
            var createdInLabelHeight = createdInLabelSize.Height * LineHeight + PdfRendererConstants.FatBlackLine.Width;
            AddFatLine(PdfPage.Height - AbsoluteTopPadding - createdInLabelHeight, AbsoluteSidePadding);

            // Returns 14 + 10 = 24 in that example. This equals GetFooterHeight, which recomputes
            // the same sum without drawing, and the two must stay in step.
            return createdInLabelHeight + PageHeaderSpacing;
        }

        protected virtual double GetFooterHeight()
        {
            Arial.Size = 9;
            var footerSize = PdfTextEngine.MeasureString(GetLocalizedString("FooterPHLabel"), Arial);
            // Sets the shared Arial to size 9, because the height is measured with the same font
            // that AddFooter uses.
            return footerSize.Height * LineHeight + GetFatLineHeight() + PageHeaderSpacing;
        }

        #region Helper methods

        protected double AddLine(double usedHeight, double sidePadding)
        {
            PdfPage.Graphics.DrawLine(PdfRendererConstants.LightBlackLine, sidePadding, usedHeight,
                PdfPage.Width - sidePadding, usedHeight);
            // Returns the Y just below the rule, advanced by the pen width.
            return usedHeight + PdfRendererConstants.LightBlackLine.Width;
        }

        protected double GetLineHeight()
        {
            return PdfRendererConstants.LightBlackLine.Width;
        }

        protected double AddFatLine(double usedHeight, double sidePadding)
        {
            PdfPage.Graphics.DrawLine(PdfRendererConstants.FatBlackLine, sidePadding, usedHeight, PdfPage.Width - sidePadding, usedHeight);
            return usedHeight + PdfRendererConstants.FatBlackLine.Width;
        }

        protected double GetFatLineHeight()
        {
            return PdfRendererConstants.FatBlackLine.Width;
        }

        /// <summary>
        /// Draws two thin rules DoubleLineSpacing apart. The returned advance always equals
        /// GetDoubleLineHeight, for example 0.5 + 2 + 0.5 = 3.
        /// </summary>
        protected double AddDoubleLine(double usedHeight, double sidePadding)
        {
            usedHeight = AddLine(usedHeight, sidePadding);
            usedHeight += DoubleLineSpacing;
            usedHeight = AddLine(usedHeight, sidePadding);

            return usedHeight;
        }

        protected double GetDoubleLineHeight()
        {
            var lineHeight = GetLineHeight();
            return 2 * lineHeight + DoubleLineSpacing;
        }

        protected virtual bool ExistsSpaceOnPage(double usedHeight, double newContentHeight)
        {
            // The limit is the page height minus twice the top padding minus the footer height.
            // With 800, 30 and 24 that gives 716, and equality still counts as fitting.
            return usedHeight + newContentHeight <= PdfPage.Height - 2 * AbsoluteTopPadding - GetFooterHeight();
        }

        protected void DrawTextAndCheckPageOverflow(string text, PdfSize textDimension)
        {
            var oldHorizontalPosition = StringLayout.X;
            var oldWidth = StringLayout.Width;
            var horizontalAlign = StringLayout.HorizontalAlign;
            var oldVerticalAlign = StringLayout.VerticalAlign;
            var oldHeight = StringLayout.Height;
            // The font reference and its size are saved separately. AddPage resizes the shared
            // Arial and ArialBold objects, and if the saved font is one of them only restoring its
            // size undoes that change.
            var oldFont = StringApperance.Font;
            var oldFontSize = oldFont.Size;

            // This check reserves the footer height above the bottom padding, so text stays
            // out of the footer band.
            if (StringLayout.Y + textDimension.Height * LineHeight > AbsoluteBottomPadding - GetFooterHeight())
            {
                // AddPage redraws headers through the shared StringLayout, so X, width, height,
                // alignment and font are saved before it and restored after.
                StringLayout.Y = AddPage();
                StringLayout.X = oldHorizontalPosition;
                StringLayout.Width = oldWidth;
                StringLayout.HorizontalAlign = horizontalAlign;
                StringLayout.VerticalAlign = oldVerticalAlign;
                StringLayout.Height = oldHeight;
            }

            // The font and size are restored whether or not a page was added, while Y is left at
            // the new page's content start.
            StringApperance.Font = oldFont;
            oldFont.Size = oldFontSize;

            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
        }
        #endregion Helper methods
    }
}
