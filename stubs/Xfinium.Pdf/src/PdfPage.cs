// Stand-in for Xfinium.Pdf's PdfPage: size in points, its graphics and its annotations.
using Xfinium.Pdf.Annotations;
using Xfinium.Pdf.Graphics;

namespace Xfinium.Pdf
{
    public class PdfPage
    {
        /// <summary>
        /// Width in points; a new page is A4 portrait.
        /// </summary>
        public double Width { get; set; } = 595.28;

        public double Height { get; set; } = 841.89;

        public PdfGraphics Graphics { get; } = new PdfGraphics();

        public PdfAnnotationCollection Annotations { get; } = new PdfAnnotationCollection();
    }
}
