// Stand-in for Xfinium.Pdf's annotation collection of a page; link annotations with a URI
// action become PdfSharpCore web links when the document is saved.
using System.Collections.Generic;

using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Xfinium.Pdf.Annotations
{
    public class PdfAnnotationCollection
    {
        private readonly List<PdfLinkAnnotation> annotations = new List<PdfLinkAnnotation>();

        public void Add(PdfLinkAnnotation annotation)
        {
            annotations.Add(annotation);
        }

        /// <summary>
        /// PDF link rectangles count from the bottom of the page, so Y is turned over.
        /// </summary>
        internal void AddTo(PdfSharpCore.Pdf.PdfPage page, double pageHeight)
        {
            foreach (var annotation in annotations)
            {
                var area = annotation.VisualRectangle;
                var bottom = pageHeight - area.Y - area.Height;
                page.AddWebLink(new PdfRectangle(new XRect(area.X, bottom, area.Width, area.Height)), annotation.Action.URI);
            }
        }
    }
}
