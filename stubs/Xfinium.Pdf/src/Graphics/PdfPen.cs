// Stand-in for Xfinium.Pdf's PdfPen: colour and width of lines and rectangle borders.
using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    public class PdfPen
    {
        public PdfPen(PdfRgbColor color, double width)
        {
            Color = color;
            Width = width;
        }

        /// <summary>
        /// Line width in points.
        /// </summary>
        public double Width { get; set; }

        private PdfRgbColor Color { get; }

        internal XPen ToXPen() => new XPen(Color.Color, Width);
    }
}
