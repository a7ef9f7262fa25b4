using Velsara.Common.Types.Sized;
namespace Velsara.Pdf.Components.Stamp
{
    /// <summary>
    /// Data for the stamp component; a null image means nothing is drawn.
    /// </summary>
    public class StampModel
    {
        /// <summary>
        /// Stamp-Image for this document, e.g. ready for payment, or something else
        /// </summary>
        public ImageSupport StampImage { get; set; }
    }
}
