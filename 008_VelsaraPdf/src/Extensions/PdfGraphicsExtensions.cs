using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf.Extensions
{
    public static class PdfGraphicsExtensions
    {
        /// <summary>
        /// Draws the text unless it is null or blank.
        /// </summary>
        public static void DrawStringIfNotNullOrWhiteSpace(this PdfGraphics graphics, string text, PdfStringAppearanceOptions appearance, PdfStringLayoutOptions layout)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                graphics.DrawString(text, appearance, layout);
            }
        }

        /// <summary>
        /// Draws the content wrapped to the layout width, sets the layout height to the wrapped
        /// height and returns it; blank content draws nothing and returns 0.
        /// </summary>
        public static double DrawContentAndWrapIfNeeded(this PdfGraphics graphics, PdfStringLayoutOptions layout, PdfStringAppearanceOptions appearance, string content)
        {
            if (string.IsNullOrWhiteSpace(content))
            {
                return 0;
            }

            layout.Height = PdfTextEngine.GetStringHeight(content, appearance.Font, layout.Width);
            graphics.DrawString(content, appearance, layout);
            return layout.Height;
        }
    }
}
