/*
 * Draws an optional stamp image. Its bottom-right corner sits at the component's start point. Both
 * methods resolve the image and its size the same way and report the stamp height, or 0 when no
 * image is set.
 */
using Xfinium.Pdf.Graphics;
using Velsara.Pdf.Model;
namespace Velsara.Pdf.Components.Stamp
{
    public class StampComponent : PdfComponentBase<StampModel>
    {
        public override double CalculateHeight()
        {
            if (DataModel.StampImage != null)
            {
                // stamps are images
                PdfImage image;
                BasicPdfRenderer.TryGetImage(DataModel.StampImage, out image);
                var realsize = BasicRenderer.GetStampSize(image);
                return realsize.Height;
            }
            else
            {
                return 0;
            }
        }

        public override double PrintComponent()
        {
            var Y1 = AbsoluteStartPointY;
            var X1 = AbsoluteStartPointX;
            if (DataModel.StampImage != null)
            {
                // stamps are images
                PdfImage image;
                BasicPdfRenderer.TryGetImage(DataModel.StampImage, out image);
                var realsize = BasicRenderer.GetStampSize(image);
                // Subtracting width and height makes the image extend left and up from the start
                // point.
                PdfSet.PdfPage.Graphics.DrawImage(image, X1 - realsize.Width, Y1 - realsize.Height, realsize.Width, realsize.Height);

                // Returns only the height, not an absolute Y as the header line does.
                return realsize.Height;
            }
            else
            {
                return 0;
            }
        }
    }

}
