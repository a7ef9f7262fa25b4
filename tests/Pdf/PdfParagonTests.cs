/*
 * Renders a receipt text with ##…On##/##…Off## style markers through PdfParagon, using the font
 * streams from PdfTestSupport.Context. It reads the PDF back as text to check the content, and
 * checks that the page fits the receipt.
 */
using System.Text.RegularExpressions;
using Velsara.Pdf.PDF;
using Xunit;

namespace ralsaLio.Tests.Pdf
{
    public class PdfParagonTests
    {
        /// <summary>
        /// The items add up: 3 × 2,50 = 7,50, and 7,50 + 24,90 = 32,40, the total line.
        /// </summary>
        private const string Paragon =
            "##BoldOn##Prodejka PR-2024-0042##BoldOff##\n" +
            "\n" +
            "Rohlík             3 ks x 2,50      7,50\n" +
            "Mléko polotučné    1 ks x 24,90    24,90\n" +
            "##SmallOn##Sazba DPH 12 %##SmallOff##\n" +
            "##BoldOn##Celkem Kč##BoldOff##              32,40";

        [Fact]
        public void SaleVoucherParagonExportsAsPdfWithItsNumberItemsAndTotal()
        {
            var pdf = new PdfParagon(Paragon, PdfTestSupport.Context()).ExportAsPdf();

            var text = PdfTestSupport.ReadText(pdf);

            Assert.Contains("Prodejka PR-2024-0042", text);
            Assert.Matches(new Regex(@"Rohlík\s+3 ks x 2,50\s+7,50"), text);
            Assert.Matches(new Regex(@"Mléko polotučné\s+1 ks x 24,90\s+24,90"), text);
            Assert.Matches(new Regex(@"Celkem Kč\s+32,40"), text);
            Assert.DoesNotContain("##", text);
        }

        [Fact]
        public void PageIsSizedToTheReceiptNotToA4()
        {
            var paragon = new PdfParagon(Paragon, PdfTestSupport.Context());

            // 15 points of padding on each side of the widest line; six lines stacked.
            Assert.InRange(paragon.PdfPage.Width, 200, 400);
            // Six lines at 10 to 16 points each give a height between 60 and 96.
            Assert.InRange(paragon.PdfPage.Height, 6 * 10, 6 * 16);
        }
    }
}
