// Stand-in for Xfinium.Pdf's PdfFont: the base of the fonts strings are drawn and measured with.
using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    public abstract class PdfFont
    {
        /// <summary>
        /// Font size in points; text drawn or measured later uses the size in force at that call.
        /// </summary>
        public double Size { get; set; }

        internal abstract XFont ToXFont();
    }
}
