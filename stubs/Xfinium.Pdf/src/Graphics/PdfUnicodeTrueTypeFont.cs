// Stand-in for Xfinium.Pdf's PdfUnicodeTrueTypeFont: a TrueType font read from a stream, drawn
// with Unicode encoding and embedded through PdfSharpCore.
using System.IO;

using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

namespace Xfinium.Pdf.Graphics
{
    public class PdfUnicodeTrueTypeFont : PdfFont
    {
        private readonly string familyName;

        /// <summary>
        /// Reads the whole font from the stream. PdfSharpCore always embeds the used glyphs of a
        /// Unicode font, so <paramref name="embed"/> changes nothing.
        /// </summary>
        public PdfUnicodeTrueTypeFont(Stream stream, double size, bool embed)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                familyName = FontRegistry.Register(memory.ToArray());
            }

            Size = size;
        }

        /// <summary>
        /// A copy of the font with the same size, which can then be resized on its own.
        /// </summary>
        public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font)
            : this(font, font.Size)
        {
        }

        public PdfUnicodeTrueTypeFont(PdfUnicodeTrueTypeFont font, double size)
        {
            familyName = font.familyName;
            Size = size;
        }

        internal override XFont ToXFont()
        {
            return new XFont(familyName, Size, XFontStyle.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
        }
    }
}
