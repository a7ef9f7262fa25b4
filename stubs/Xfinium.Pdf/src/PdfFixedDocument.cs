// Stand-in for Xfinium.Pdf's PdfFixedDocument (the commercial Xfinium.Pdf library is not served):
// the pages that Velsara.Pdf draws on, written out through PdfSharpCore when saved.
using System.IO;

using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Xfinium.Pdf
{
    /// <summary>
    /// A document of fixed-layout pages. Drawing is recorded on the pages and replayed into a
    /// PdfSharpCore document on Save, because a page's size may change after it was drawn on.
    /// </summary>
    public class PdfFixedDocument
    {
        public PdfPageCollection Pages { get; } = new PdfPageCollection();

        /// <summary>
        /// Writes the document as PDF; the stream is left open at the end of the written data.
        /// </summary>
        public void Save(Stream stream)
        {
            using (var document = new PdfDocument())
            {
                foreach (var page in Pages)
                {
                    var pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromPoint(page.Width);
                    pdfPage.Height = XUnit.FromPoint(page.Height);

                    using (var graphics = XGraphics.FromPdfPage(pdfPage))
                    {
                        page.Graphics.Replay(graphics);
                    }

                    page.Annotations.AddTo(pdfPage, page.Height);
                }

                document.Save(stream, false);
            }
        }
    }
}
