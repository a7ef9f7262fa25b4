// Stand-in for Xfinium.Pdf's PdfStringLayoutOptions: the box (points, origin top left) a string
// is laid out in, and its alignment inside that box.
namespace Xfinium.Pdf.Graphics
{
    public class PdfStringLayoutOptions
    {
        public double X { get; set; }

        public double Y { get; set; }

        /// <summary>
        /// Width of the box; text wider than it wraps. Zero lays the text out on its own lines
        /// without wrapping.
        /// </summary>
        public double Width { get; set; }

        public double Height { get; set; }

        public PdfStringHorizontalAlign HorizontalAlign { get; set; }

        public PdfStringVerticalAlign VerticalAlign { get; set; }
    }
}
