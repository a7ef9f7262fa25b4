// Stand-in for Xfinium.Pdf's page graphics: strings in layout boxes, lines, rectangles and
// images. Each call is laid out at once (fonts and options change between calls) and recorded;
// the document replays the records into PdfSharpCore when it is saved.
using System;
using System.Collections.Generic;

using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    public class PdfGraphics
    {
        private readonly List<Action<XGraphics>> operations = new List<Action<XGraphics>>();

        /// <summary>
        /// Draws the text in the layout box: wrapped to the box width, each line aligned
        /// horizontally in the box and the block aligned vertically in the box height. Text
        /// outside the box is not clipped.
        /// </summary>
        public void DrawString(string text, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            var font = appearance.Font.ToXFont();
            var brush = appearance.Brush?.Brush ?? XBrushes.Black;
            var lines = TextMeasure.Wrap(text, font, layout.Width);
            var lineHeight = TextMeasure.LineHeight(font);
            var blockHeight = lines.Count * lineHeight;

            var y = layout.Y;
            if (layout.VerticalAlign == PdfStringVerticalAlign.Middle)
            {
                y += (layout.Height - blockHeight) / 2;
            }
            else if (layout.VerticalAlign == PdfStringVerticalAlign.Bottom)
            {
                y += layout.Height - blockHeight;
            }

            foreach (var line in lines)
            {
                var x = layout.X;
                if (layout.HorizontalAlign != PdfStringHorizontalAlign.Left)
                {
                    var free = layout.Width - TextMeasure.Width(line, font);
                    x += layout.HorizontalAlign == PdfStringHorizontalAlign.Center ? free / 2 : free;
                }

                var lineY = y;
                if (line.Length > 0)
                {
                    operations.Add(g => g.DrawString(line, font, brush, x, lineY, XStringFormats.TopLeft));
                }

                y += lineHeight;
            }
        }

        public void DrawLine(PdfPen pen, double x1, double y1, double x2, double y2)
        {
            var xPen = pen.ToXPen();
            operations.Add(g => g.DrawLine(xPen, x1, y1, x2, y2));
        }

        public void DrawLine(PdfPen pen, PdfPoint start, PdfPoint end)
        {
            DrawLine(pen, start.X, start.Y, end.X, end.Y);
        }

        public void DrawRectangle(PdfPen pen, double x, double y, double width, double height)
        {
            var xPen = pen.ToXPen();
            operations.Add(g => g.DrawRectangle(xPen, x, y, width, height));
        }

        public void DrawImage(PdfImage image, double x, double y, double width, double height)
        {
            operations.Add(g => g.DrawImage(image.Image, x, y, width, height));
        }

        internal void Replay(XGraphics graphics)
        {
            foreach (var operation in operations)
            {
                operation(graphics);
            }
        }
    }
}
