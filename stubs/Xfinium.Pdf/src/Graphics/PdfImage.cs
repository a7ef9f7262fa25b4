// Stand-in for Xfinium.Pdf's PdfImage: a raster image (PNG, JPEG, ...) decoded through
// PdfSharpCore and ImageSharp.
using System.IO;

using PdfSharpCore.Drawing;

namespace Xfinium.Pdf.Graphics
{
    public class PdfImage
    {
        /// <summary>
        /// Reads and decodes the whole image; data that is no image throws here.
        /// </summary>
        public PdfImage(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            var data = memory.ToArray();
            Image = XImage.FromStream(() => new MemoryStream(data));
            Width = Image.PixelWidth;
            Height = Image.PixelHeight;
        }

        /// <summary>
        /// Width in pixels.
        /// </summary>
        public double Width { get; }

        public double Height { get; }

        internal XImage Image { get; }
    }
}
