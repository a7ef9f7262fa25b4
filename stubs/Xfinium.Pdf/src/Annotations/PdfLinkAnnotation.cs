// Stand-in for Xfinium.Pdf's PdfLinkAnnotation: a clickable page area that runs an action.
using Xfinium.Pdf.Actions;

namespace Xfinium.Pdf.Annotations
{
    public class PdfLinkAnnotation
    {
        public PdfVisualRectangle VisualRectangle { get; set; }

        public PdfUriAction Action { get; set; }
    }
}
