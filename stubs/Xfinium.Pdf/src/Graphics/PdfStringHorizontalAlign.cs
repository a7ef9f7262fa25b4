// Stand-in for Xfinium.Pdf's horizontal string alignment inside a layout box.
namespace Xfinium.Pdf.Graphics
{
    public enum PdfStringHorizontalAlign
    {
        Left,
        Center,
        Right
    }
}
