// Stand-in for Xfinium.Pdf's PdfVisualRectangle: an annotation's area in page coordinates
// (points, origin top left).
namespace Xfinium.Pdf.Annotations
{
    public class PdfVisualRectangle
    {
        public PdfVisualRectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }

        public double Y { get; }

        public double Width { get; }

        public double Height { get; }
    }
}
