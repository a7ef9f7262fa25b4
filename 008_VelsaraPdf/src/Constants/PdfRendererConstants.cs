using Xfinium.Pdf.Graphics;

namespace Velsara.Pdf.Constants
{
    /// <summary>
    /// Colours, brushes and pens shared by all PDF documents.
    /// </summary>
    public static class PdfRendererConstants
    {
        public static readonly PdfRgbColor BlackColor = new PdfRgbColor(0, 0, 0);

        public static readonly PdfBrush BlackBrush = new PdfBrush(BlackColor);

        public static readonly PdfBrush BlueBrush = new PdfBrush(new PdfRgbColor(0, 84, 166));

        /// <summary>
        /// Thin line for frames and separators.
        /// </summary>
        public static readonly PdfPen LightBlackLine = new PdfPen(BlackColor, 0.5);

        /// <summary>
        /// Thick line under the page header and above the footer.
        /// </summary>
        public static readonly PdfPen FatBlackLine = new PdfPen(BlackColor, 1.5);
    }
}
