// Stand-in for Xfinium.Pdf's PdfRgbColor: an RGB colour for pens and brushes.
using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    public class PdfRgbColor
    {
        public PdfRgbColor(byte r, byte g, byte b)
        {
            Color = XColor.FromArgb(r, g, b);
        }

        public static PdfRgbColor Black => new PdfRgbColor(0, 0, 0);

        internal XColor Color { get; }
    }
}
