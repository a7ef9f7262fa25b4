using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velsara.Common.Types.Sized;
using Xfinium.Pdf.Graphics;
using Xfinium.Pdf.Graphics.Text;

namespace Velsara.Pdf
{
    /// <summary>
    /// Measuring, wrapping, shortening and image helpers shared by the PDF documents and their
    /// components.
    /// </summary>
    public class BasicPdfRenderer
    {
        /// <summary>
        /// A stamp is drawn at most this large (points); a smaller one keeps its size.
        /// </summary>
        private const double MaxStampWidth = 150;
        private const double MaxStampHeight = 100;

        private const string Ellipsis = "...";

        /// <summary>
        /// Decodes the image; false (and null) when there is none or it cannot be read, so the
        /// page is drawn without it.
        /// </summary>
        public static bool TryGetImage(ImageSupport imageSupport, out PdfImage image)
        {
            image = null;
            if (imageSupport?.ImageBytes == null || imageSupport.ImageBytes.Length == 0)
            {
                return false;
            }

            try
            {
                using (var stream = new MemoryStream(imageSupport.ImageBytes))
                {
                    image = new PdfImage(stream);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Size the stamp is drawn at: scaled down, keeping its proportions, to fit the stamp area.
        /// </summary>
        public PdfSize GetStampSize(PdfImage stamp)
        {
            var scale = Math.Min(1, Math.Min(MaxStampWidth / stamp.Width, MaxStampHeight / stamp.Height));
            return new PdfSize(stamp.Width * scale, stamp.Height * scale);
        }

        /// <summary>
        /// Size of the text, or zero when it is null or blank.
        /// </summary>
        public PdfSize MeasureStringIfNotNullOrWhiteSpace(string text, PdfFont font)
        {
            return string.IsNullOrWhiteSpace(text) ? new PdfSize(0, 0) : PdfTextEngine.MeasureString(text, font);
        }

        /// <summary>
        /// The text broken into lines no wider than the width.
        /// </summary>
        public string WrapString(string text, PdfFont font, double width)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var lines = PdfTextEngine.WrapString(text, font, width);
            return string.Join(Environment.NewLine, Enumerable.Range(0, lines.Count).Select(i => lines[i]));
        }

        /// <summary>
        /// The text cut and ended with an ellipsis so that it fits the width; the output size is
        /// that of the returned text.
        /// </summary>
        public string ShortenText(string text, double labelWidth, PdfFont labelFont, out PdfSize outputLabelSize)
        {
            outputLabelSize = MeasureStringIfNotNullOrWhiteSpace(text, labelFont);
            if (outputLabelSize.Width <= labelWidth)
            {
                return text;
            }

            var shortened = text;
            while (shortened.Length > 0 && outputLabelSize.Width > labelWidth)
            {
                shortened = shortened.Substring(0, shortened.Length - 1);
                outputLabelSize = PdfTextEngine.MeasureString(shortened.TrimEnd() + Ellipsis, labelFont);
            }

            return shortened.TrimEnd() + Ellipsis;
        }

        /// <summary>
        /// The address on lines: company, division, name, street, ZIP with city, country; blank
        /// parts are left out.
        /// </summary>
        public string GetAddress(string company, string division, string name, string street, string zip, string city, string country)
        {
            var zipCity = ((zip ?? string.Empty) + " " + (city ?? string.Empty)).Trim();
            var lines = new List<string> { company, division, name, street, zipCity, country };
            return string.Join(Environment.NewLine, lines.Where(line => !string.IsNullOrWhiteSpace(line)));
        }
    }
}
