// Part of the Xfinium.Pdf stand-in: measures and wraps text with PdfSharpCore's measuring
// context, for drawing (PdfGraphics) and for PdfTextEngine.
using System.Collections.Generic;

using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    internal static class TextMeasure
    {
        /// <summary>
        /// Text that fits its width within this tolerance is not wrapped, so a box sized to the
        /// measured text keeps the text on one line.
        /// </summary>
        private const double Tolerance = 0.01;

        private static readonly object Sync = new object();
        private static XGraphics measureContext;

        internal static double LineHeight(XFont font)
        {
            return font.GetHeight();
        }

        internal static double Width(string line, XFont font)
        {
            if (line.Length == 0)
            {
                return 0;
            }

            lock (Sync)
            {
                measureContext ??= XGraphics.CreateMeasureContext(new XSize(10000, 10000), XGraphicsUnit.Point, XPageDirection.Downwards);
                return measureContext.MeasureString(line, font).Width;
            }
        }

        /// <summary>
        /// The text's own lines (split at line breaks), without wrapping.
        /// </summary>
        internal static string[] Lines(string text)
        {
            return text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        }

        /// <summary>
        /// Splits the text at its line breaks and wraps each line at spaces to the given width; a
        /// word wider than the width is broken between characters. A width of zero or less does
        /// not wrap.
        /// </summary>
        internal static List<string> Wrap(string text, XFont font, double width)
        {
            var result = new List<string>();
            foreach (var paragraph in Lines(text))
            {
                if (width <= 0 || Width(paragraph, font) <= width + Tolerance)
                {
                    result.Add(paragraph);
                    continue;
                }

                var line = string.Empty;
                foreach (var word in paragraph.Split(' '))
                {
                    var candidate = line.Length == 0 ? word : line + " " + word;
                    if (Width(candidate, font) <= width + Tolerance)
                    {
                        line = candidate;
                        continue;
                    }

                    if (line.Length > 0)
                    {
                        result.Add(line);
                    }

                    line = word;
                    while (line.Length > 1 && Width(line, font) > width + Tolerance)
                    {
                        var fits = 1;
                        while (fits < line.Length && Width(line.Substring(0, fits + 1), font) <= width + Tolerance)
                        {
                            fits++;
                        }

                        result.Add(line.Substring(0, fits));
                        line = line.Substring(fits);
                    }
                }

                result.Add(line);
            }

            return result;
        }
    }
}
