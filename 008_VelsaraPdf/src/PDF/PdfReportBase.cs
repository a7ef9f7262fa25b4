/*
 * Draws a framed report page: the headline, a rectangle around the content area, footer texts,
 * page numbering and optional register information, then hands the remaining space to a derived
 * class through GenerateBody. The constructor sets the culture and brush, calls InitReportData to
 * compute the content limit, then calls InitDocument, which calls InitPage followed by
 * GenerateBody. Every drawing step writes into the shared StringLayout, StringApperance and Arial
 * objects inherited from PdfSet, so each step sets the position, size, font and alignment it needs
 * before drawing. Body code places text through DrawTextAndCheckPageOverflow, which starts a new
 * framed page through AddPage when the next text would pass LowerLimitForRenderingContent.
 */
using Velsara.Pdf.Components.HeadLine;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Extensions;
using Velsara.Pdf.Model;
using System.Collections.Generic;
using Xfinium.Pdf;
using Xfinium.Pdf.Graphics;

namespace Velsara.Pdf.PDF
{
    public abstract class PdfReportBase<TReportData> : PdfSet where TReportData : ReportBase
    {
        protected TReportData ReportData;
        protected bool ShowRegisterInformation { get; set; }
        /// <summary>
        /// Lowest Y that body content may reach on a page. ExistsSpaceOnPage compares against it,
        /// and InitReportData sets it above the register information band.
        /// </summary>
        protected double LowerLimitForRenderingContent { get; set; }

        /// <summary>
        /// Both InitReportData and InitDocument are virtual and run here, so overrides, including
        /// GenerateBody, execute before the body of a derived constructor, and any state such a
        /// constructor sets is not yet available to them.
        /// </summary>
        public PdfReportBase(TReportData reportData, Dictionary<string, object> context, LanguageTypeEnum language)
            : base(context, language)
        {
            ReportData = reportData;
            PdfCultureInfo = ReportData.CultureInfo;
            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            InitReportData();
            InitDocument();
        }

        protected virtual void InitReportData()
        {
            ShowRegisterInformation = true;
            // For a page 800 high with register text whose measured height is 12, this is 776 -
            // 15.6 = 760.4. The register height is subtracted whether or not
            // ShowRegisterInformation is set.
            LowerLimitForRenderingContent = 0.97f * PdfPage.Height - CalculateRegistrInformationHeight();
        }

        protected virtual void InitDocument()
        {
            var usedHeightOfPage = InitPage();

            GenerateBody(usedHeightOfPage);
        }

        /// <summary>
        ///     Initialized PDF page setting like
        ///     page height, width...
        ///     Prints headline and footer
        /// </summary>
        protected virtual double InitPage()
        {
            base.InitPage();

            // Header reference Y is 3.3% of the page height, so 26.4 on a page 800 high. The
            // frame, the headline and the start of the content all derive from it.
            var headerTopPoint = 0.033f * PdfPage.Height;

            var usedHeight = AddHeadline(headerTopPoint);

            // AddLayout returns the bottom edge of the frame, which serves as the top of the
            // footer band.
            var footerTopPoint = AddLayout(headerTopPoint);

            AddFooterInformation(footerTopPoint);
            if (ShowRegisterInformation)
            {
                // Register information is drawn inside the frame, directly above its bottom edge,
                // in the same band that InitReportData keeps out of LowerLimitForRenderingContent.
                AddRegisterInformation(footerTopPoint);
            }

            // Content starts 3 units below the header reference line, so 29.4 in the 800-high
            // example.
            return headerTopPoint + 3;
        }

        protected virtual double AddPage()
        {
            return InitPage();
        }

        private double AddHeadline(double usedHeightOfPage)
        {
            var headLineModel = new HeadLineModel
            {
                CompanyName = ReportData.CompanyName,
                ReportNameWithNumber = ReportData.ReportName + " " + ReportData.DocumentNumber,
            };
            var headLineComponent = new HeadLineComponent();
            headLineComponent.Init(this, 0.05f * PdfPage.Width, usedHeightOfPage, headLineModel);
            // Moves the component's start up by its own height, so the headline ends at the given
            // Y and sits above the frame's top edge.
            headLineComponent.AbsoluteStartPointY -= headLineComponent.CalculateHeight();
            var headlineHeight = headLineComponent.PrintComponent();

            return headlineHeight;
        }

        private double AddLayout(double usedheight)
        {
            // The rectangle's height runs from the given top down to 97% of the page height. With
            // a height of 800 and a top of 26.4, that is 749.6, so the frame ends at 776.
            var top = 0.97f * PdfPage.Height - usedheight;
            PdfPage.Graphics.DrawRectangle(
                PdfRendererConstants.LightBlackLine,
                0.05f * PdfPage.Width,
                usedheight,
                0.9f * PdfPage.Width,
                top);
            return 0.97f * PdfPage.Height;
        }

        private void AddFooterInformation(double bottomPoint)
        {
            // Arial is a shared font object. Its size stays 7 after this method until another step
            // changes it, and AddPagination changes it to 10.
            Arial.Size = 7;
            var footerText = GetLocalizedString("FooterCreatedInLabel") + " " + Resources.PdfStrings.WebAddress;
            var footerTextSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(footerText, Arial);

            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            StringApperance.Font = Arial;

            // Footer text starts 3 units below the frame's bottom edge.
            var topPoint = bottomPoint + 3;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            StringLayout.Height = footerTextSize.Height;
            StringLayout.Width = footerTextSize.Width;
            StringLayout.X = 0.07f * PdfPage.Width;
            StringLayout.Y = topPoint;

            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(footerText, StringApperance, StringLayout);

            // The second label is right-aligned in a box from 69% to 93% of the page width, so its
            // right edge lines up with the end of the left label's band at 93%.
            StringLayout.X = 0.69f * PdfPage.Width;
            footerTextSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(GetLocalizedString("FooterPHLabel"), Arial);
            StringLayout.Height = footerTextSize.Height;
            StringLayout.Width = 0.24f * PdfPage.Width;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(GetLocalizedString("FooterPHLabel"), StringApperance, StringLayout);
            // AddPagination offsets from the StringLayout.Y that this method left at the footer
            // top, so it must run after the footer strings are positioned.
            AddPagination();
        }

        /// <summary>
        ///     Adds Pagination
        /// </summary>
        protected virtual void AddPagination()
        {
            // Nothing is drawn while the document has one page or none. The number shown is the
            // page count at the time this page is set up.
            if (PdfFixedDocument.Pages.Count > 1)
            {
                Arial.Size = 10;
                StringApperance.Font = Arial;
                StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
                StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
                // Moves X to the left footer margin, then width fills up to 93% of page width.
                StringLayout.X = 0.07f * PdfPage.Width;
                // Moves down by the font size, 10, from the footer line's Y, so the page label
                // sits one line below the footer texts.
                StringLayout.Y += Arial.Size;
                StringLayout.Height = Arial.Size;
                StringLayout.Width = 0.93f * PdfPage.Width - StringLayout.X;
                var page = GetLocalizedString("PageLabel");
                var documentSignature = GetLocalizedString("DocumentLabelPaging");
                // When the report has a document number, it is appended after a label. Otherwise
                // only the page label and count are shown.
                var paginationText = !string.IsNullOrWhiteSpace(ReportData.DocumentNumber)
                    ? $"{page} {PdfFixedDocument.Pages.Count} {documentSignature} {ReportData.DocumentNumber}"
                    : $"{page} {PdfFixedDocument.Pages.Count}";
                PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace($"{paginationText}", StringApperance, StringLayout);
            }
        }

        protected void AddRegisterInformation(double bottomPointY)
        {
            Arial.Size = 7;
            var registerInformationSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(ReportData.RegisterInformation, Arial);

            StringApperance.Brush = PdfRendererConstants.BlackBrush;
            StringApperance.Font = Arial;

            // Places the text so it ends at bottomPointY, using the same 1.3 factor that reserves
            // the band in LowerLimitForRenderingContent.
            var topPoint = bottomPointY - CalculateRegistrInformationHeight();
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Top;
            StringLayout.Height = registerInformationSize.Height;
            StringLayout.Width = registerInformationSize.Width;
            StringLayout.X = 0.07f * PdfPage.Width;
            StringLayout.Y = topPoint;

            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(ReportData.RegisterInformation, StringApperance, StringLayout);
        }

        /// <summary>
        /// Returns 0 for null or whitespace register text. Otherwise it returns the text height at
        /// size 7 times 1.3, so a measured height of 10 gives 13.
        /// </summary>
        protected double CalculateRegistrInformationHeight()
        {
            if (string.IsNullOrWhiteSpace(ReportData.RegisterInformation))
            {
                return 0.0d;
            }

            // A separate font object at size 7 is measured, so the size of the shared Arial font
            // is left untouched by this calculation.
            PdfUnicodeTrueTypeFont smallFont = new PdfUnicodeTrueTypeFont(Arial) { Size = 7 };
            var registerInformationSize = BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(ReportData.RegisterInformation, smallFont);
            return registerInformationSize.Height * 1.3; // 1.3 is constant - For better text visibility
        }

        protected void DrawTextAndCheckPageOverflow(string text, PdfSize textDimension)
        {
            // On overflow, AddPage redraws header and footer through the shared StringLayout and
            // StringApperance, so position, size, font and alignment are saved and restored around it.
            if (!ExistsSpaceOnPage(StringLayout.Y, textDimension.Height))
            {
                double oldPositionX = StringLayout.X;
                double oldWidth = StringLayout.Width;
                double oldHeight = StringLayout.Height;
                PdfStringVerticalAlign verticalAlign = StringLayout.VerticalAlign;
                // A new font object is built at the current size. This keeps AddPage, which
                // resizes the shared Arial object to 7 and 10, from changing the font that is
                // restored. The cast requires the current font to be a PdfUnicodeTrueTypeFont.
                PdfUnicodeTrueTypeFont oldFont = new PdfUnicodeTrueTypeFont((PdfUnicodeTrueTypeFont)StringApperance.Font, StringApperance.Font.Size);
                PdfStringHorizontalAlign horizontalAlign = StringLayout.HorizontalAlign;
                // Y is not restored. It takes the content start of the new page returned by
                // AddPage.
                StringLayout.Y = AddPage();
                StringLayout.X = oldPositionX;
                StringLayout.Width = oldWidth;
                StringLayout.Height = oldHeight;
                StringLayout.VerticalAlign = verticalAlign;
                StringApperance.Font = oldFont;
                StringLayout.HorizontalAlign = horizontalAlign;
            }

            PdfPage.Graphics.DrawStringIfNotNullOrWhiteSpace(text, StringApperance, StringLayout);
        }

        protected bool ExistsSpaceOnPage(double usedHeight, double newContentHeight)
        {
            // Strictly less than. For example, with a limit of 760.4, Y 750 and height 12 give
            // 762, so the check fails and the caller starts a new page.
            return usedHeight + newContentHeight < LowerLimitForRenderingContent;
        }

        /// <summary>
        ///     This method is called inside <see cref="InitDocument" />.
        ///     It should contain logic for generating body content on document pdf.
        /// </summary>
        protected abstract double GenerateBody(double usedHeight);
    }
}
