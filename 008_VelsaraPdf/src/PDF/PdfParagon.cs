/*
 * Draws multi-line text onto one PDF page in Courier and then shrinks the page to fit what was
 * drawn. The constructor calls InitPage, RenderContent and SetPageSize in that order.
 * RenderContent draws each line token by token, switching between regular and bold faces and
 * between 12 and 10 point sizes when it meets inline ##…## markers. As it goes it accumulates
 * UsedWidth and UsedHeight, which SetPageSize then uses as the page dimensions.
 */
using System.Collections.Generic;
using Velsara.Pdf.Constants;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;
using System.Text.RegularExpressions;

namespace Velsara.Pdf.PDF
{
    public class PdfParagon : PdfSet
    {

        /// <summary>
        /// Running Y position of the next line. It starts at zero and grows by the tallest token of
        /// each rendered line, and its final value becomes the page height.
        /// </summary>
        private double UsedHeight { get; set; }
        /// <summary>
        /// Rightmost drawn X plus the side padding, kept as a maximum over all lines; becomes the
        /// page width.
        /// </summary>
        private double UsedWidth { get; set; }

        private PdfUnicodeTrueTypeFont Courier { get; set; }

        private PdfUnicodeTrueTypeFont CourierBold { get; set; }

        /// <summary>
        /// Used both as the left X of every line and as the right margin added to UsedWidth, so
        /// text gets 15 points on each side.
        /// </summary>
        protected override double AbsoluteSidePadding
        {
            get { return 15; }
        }

        public PdfParagon(string paragonContent, Dictionary<string, object> context)
            : base(context, LanguageTypeEnum.Czech)
        {
            // The page must exist before drawing, and SetPageSize must come last because it
            // depends on the totals RenderContent accumulates.
            InitPage();
            RenderContent(paragonContent);
            SetPageSize(UsedWidth, UsedHeight);
        }

        protected override void LoadFonts()
        {
            Courier = LoadCourierFont(Context);
            CourierBold = LoadCourierBoldFont(Context);
        }

        private void RenderContent(string paragonContent)
        {
            // Declared outside the line loop, so a bold marker left open at the end of one line
            // keeps the next line bold.
            PdfFont currentFont = Courier;

            StringApperance.Font = currentFont;
            StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            StringLayout.VerticalAlign = PdfStringVerticalAlign.Middle;
            foreach (var paragonLine in paragonContent.Split('\n'))
            {
                if (paragonLine != null)
                {
                    StringLayout.Y = UsedHeight;
                    StringLayout.X = AbsoluteSidePadding;
                    //Split tags
                    var parsedParagonLine = Regex.Split(paragonLine, "(##BoldOn##|##BoldOff##|##SmallOn##|##SmallOff##)");
                    // A line's height is its tallest text token, so a line holding only markers
                    // does not advance UsedHeight.
                    double maxLineHeight = 0;
                    foreach (string token in parsedParagonLine)
                    {
                        // Set font
                        if (token == "##BoldOn##")
                        {
                            currentFont = CourierBold;
                            StringApperance.Font = currentFont;
                        }
                        else if (token == "##BoldOff##")
                        {
                            currentFont = Courier;
                            StringApperance.Font = currentFont;
                        }
                        else if (token == "##SmallOn##")
                        {
                            // This changes Size on the shared font objects themselves, not copies,
                            // so the regular and bold fonts are resized together and small type
                            // carries across ##BoldOn## and ##BoldOff##.
                            Courier.Size = 10;
                            CourierBold.Size = 10;
                            StringApperance.Font = currentFont;
                        }
                        else if (token == "##SmallOff##")
                        {
                            // Back to 12 points, the size both fonts were loaded with.
                            Courier.Size = 12;
                            CourierBold.Size = 12;
                            StringApperance.Font = currentFont;
                        }
                        else
                        {
                            // Each text token is measured with the current font and size, drawn in
                            // a box of exactly that size, and X moves right by its width so the
                            // next token follows directly.
                            PdfSize size = PdfTextEngine.MeasureString(token, currentFont);
                            maxLineHeight = System.Math.Max(maxLineHeight, size.Height);
                            StringLayout.Width = size.Width;
                            StringLayout.Height = size.Height;
                            PdfPage.Graphics.DrawString(token, StringApperance, StringLayout);
                            StringLayout.X += size.Width;

                            UsedWidth = System.Math.Max(UsedWidth, StringLayout.X + AbsoluteSidePadding);
                        }

                    }
                    UsedHeight += maxLineHeight;
                }
            }
        }

        /// <summary>
        /// Both faces load at 12 points, matching the size ##SmallOff## restores.
        /// </summary>
        private PdfUnicodeTrueTypeFont LoadCourierFont(Dictionary<string, object> context)
        {
            return LoadFont(context, CourierStream, 12);
        }

        private PdfUnicodeTrueTypeFont LoadCourierBoldFont(Dictionary<string, object> context)
        {
            return LoadFont(context, CourierBoldStream, 12);
        }
    }

}
