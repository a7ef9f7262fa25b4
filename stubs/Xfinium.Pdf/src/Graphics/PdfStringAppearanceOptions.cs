// Stand-in for Xfinium.Pdf's PdfStringAppearanceOptions: the font and brush a string is drawn with.
namespace Xfinium.Pdf.Graphics
{
    public class PdfStringAppearanceOptions
    {
        public PdfFont Font { get; set; }

        public PdfBrush Brush { get; set; }
    }
}
