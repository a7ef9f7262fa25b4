/*
 * Lays out a header line. The company name is wrapped and measured in 11-point Arial, then drawn
 * in black at the component's start point. The report name with number is drawn in blue,
 * right-aligned, in the same vertical band. Both methods share the font, layout and appearance
 * objects with other components, so every property they need is set again here.
 */
using Xfinium.Pdf.Graphics;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Extensions;
namespace Velsara.Pdf.Components.HeadLine
{
    public class HeadLineComponent : PdfComponentBase<HeadLineModel>
    {

        public override double CalculateHeight()
        {
            PdfSet.StringLayout.Width = PdfSet.PdfPage.Width * 0.37f;
            // The size is set before wrapping, as when printing, whatever size an earlier
            // component left on the shared font.
            PdfSet.Arial.Size = 11;
            // The wrap width is three layout widths less 40; for example, a 600-wide page gives a
            // layout width of 222 and a wrap width of 626.
            var companyname = BasicRenderer.WrapString(DataModel.CompanyName, PdfSet.Arial,
             PdfSet.StringLayout.Width * 3 - 40);
            var size = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(companyname, PdfSet.Arial);

            // Adds 30% spacing to the text height; unlike PrintComponent, the start Y is not
            // included.
            var height = size.Height * 1.3;
            return height;
        }

        public override double PrintComponent()
        {
            PdfSet.StringApperance.Brush = PdfRendererConstants.BlackBrush;
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfSet.StringLayout.VerticalAlign = PdfStringVerticalAlign.Bottom;
            PdfSet.StringApperance.Font = PdfSet.Arial;
            PdfSet.StringApperance.Font.Size = 11;
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Left;
            PdfSet.StringLayout.VerticalAlign = PdfStringVerticalAlign.Bottom;
            PdfSet.StringLayout.Width = PdfSet.PdfPage.Width * 0.37f;
            var companyname = BasicRenderer.WrapString(DataModel.CompanyName, PdfSet.Arial,
             PdfSet.StringLayout.Width * 3 - 40);
            var size = PdfSet.BasicPdfRenderer.MeasureStringIfNotNullOrWhiteSpace(companyname, PdfSet.Arial);
            // The layout is sized to the measured text, and the report name below reuses this Y
            // and height.
            PdfSet.StringLayout.Height = size.Height;
            PdfSet.StringLayout.Width = size.Width;
            PdfSet.StringLayout.X = AbsoluteStartPointX;
            PdfSet.StringLayout.Y = AbsoluteStartPointY;

            PdfSet.PdfPage.Graphics.DrawString(companyname, PdfSet.StringApperance, PdfSet.StringLayout);

            PdfSet.StringApperance.Brush = PdfRendererConstants.BlueBrush;
            PdfSet.StringLayout.HorizontalAlign = PdfStringHorizontalAlign.Right;
            // The layout spans 42% to 95% of the page width, so right alignment makes the report
            // name end at 95%.
            PdfSet.StringLayout.Width = PdfSet.PdfPage.Width * 0.53f;
            PdfSet.StringLayout.X = PdfSet.PdfPage.Width * 0.42f;
            PdfSet.PdfPage.Graphics.DrawString(DataModel.ReportNameWithNumber, PdfSet.StringApperance, PdfSet.StringLayout);

            // Returns an absolute bottom: the start Y plus the text height with 30% spacing.
            var height = PdfSet.StringLayout.Y + (size.Height * 1.3);
            return height;
        }
    }

}
