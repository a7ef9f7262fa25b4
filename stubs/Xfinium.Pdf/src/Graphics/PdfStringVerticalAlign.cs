// Stand-in for Xfinium.Pdf's vertical string alignment inside a layout box. The callers use
// both Center and Middle for the centred position.
namespace Xfinium.Pdf.Graphics
{
    public enum PdfStringVerticalAlign
    {
        Top,
        Middle,
        Bottom,
        Center = Middle
    }
}
