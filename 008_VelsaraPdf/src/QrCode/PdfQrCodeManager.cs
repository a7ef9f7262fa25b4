/*
 * Builds a label and a PNG QR code image for a document; InitializeData sets both and must run
 * before either is read.
 */
using System.IO;
using QRCoder;
using Velsara.Pdf.Interfaces;
using Velsara.Pdf.Resources;
using Xfinium.Pdf.Graphics;

namespace Velsara.Pdf.QrCode
{
    /// <summary>
    /// Makes the payment QR code image with QRCoder.
    /// </summary>
    public class PdfQrCodeManager : IPdfQrCodeManager
    {
        /// <summary>
        /// Side, in pixels, of each QR module in the PNG.
        /// </summary>
        private const int PixelsPerModule = 4;

        public string Label { get; private set; }

        public PdfImage QrCodeImage { get; private set; }

        public void InitializeData(string label, string qrCodeText, bool withPayment)
        {
            // Only a null label takes the default text; an empty one is kept.
            Label = label ?? (withPayment ? PdfStrings.QrCodeInvoiceWithPay : PdfStrings.QrCodeInvoice);
            // Cleared first, so a blank text leaves no image from an earlier call.
            QrCodeImage = null;
            if (string.IsNullOrWhiteSpace(qrCodeText))
            {
                return;
            }

            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(qrCodeText, QRCodeGenerator.ECCLevel.M))
            using (var stream = new MemoryStream(new PngByteQRCode(data).GetGraphic(PixelsPerModule)))
            {
                QrCodeImage = new PdfImage(stream);
            }
        }
    }
}
