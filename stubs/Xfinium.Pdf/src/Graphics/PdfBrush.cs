// Stand-in for Xfinium.Pdf's PdfBrush: the solid colour that text is filled with.
using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    public class PdfBrush
    {
        public PdfBrush(PdfRgbColor color)
        {
            Brush = new XSolidBrush(color.Color);
        }

        internal XBrush Brush { get; }
    }
}
