// Stand-in for Xfinium.Pdf's PdfTextEngine: measures and wraps strings in a given font,
// through PdfSharpCore's font metrics.
using System.Linq;

namespace Xfinium.Pdf.Graphics.Text
{
    public static class PdfTextEngine
    {
        /// <summary>
        /// Size of the text on its own lines: the widest line, and one line height per line (an
        /// empty text is one empty line). Null measures as empty.
        /// </summary>
        public static PdfSize MeasureString(string text, PdfFont font)
        {
            var xFont = font.ToXFont();
            var lines = TextMeasure.Lines(text ?? string.Empty);
            return new PdfSize(lines.Max(line => TextMeasure.Width(line, xFont)), lines.Length * TextMeasure.LineHeight(xFont));
        }

        /// <summary>
        /// The lines the text wraps into at the given width; an empty text has none.
        /// </summary>
        public static PdfTextLineCollection WrapString(string text, PdfFont font, double width)
        {
            return string.IsNullOrEmpty(text)
                ? new PdfTextLineCollection(new string[0])
                : new PdfTextLineCollection(TextMeasure.Wrap(text, font.ToXFont(), width));
        }

        /// <summary>
        /// Height of the text wrapped at the given width.
        /// </summary>
        public static double GetStringHeight(string text, PdfFont font, double width)
        {
            return WrapString(text, font, width).Count * TextMeasure.LineHeight(font.ToXFont());
        }
    }
}
