// Stand-in for Xfinium.Pdf's PdfPoint: a point in page coordinates (points, origin top left).
namespace Xfinium.Pdf.Graphics
{
    public class PdfPoint
    {
        public PdfPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }
}
