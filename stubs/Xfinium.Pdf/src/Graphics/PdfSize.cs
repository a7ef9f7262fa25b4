// Stand-in for Xfinium.Pdf's PdfSize: a measured width and height in points.
namespace Xfinium.Pdf.Graphics
{
    public class PdfSize
    {
        public PdfSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        public double Width { get; }

        public double Height { get; }
    }
}
