using Velsara.Common.Constants.Enums;

namespace Velsara.Common.Types.Sized
{
    /// <summary>
    /// An image (company logo or stamp) handed to PDF rendering.
    /// </summary>
    public class ImageSupport
    {
        public byte[] ImageBytes { get; set; }

        public ImageType ImageType { get; set; }
    }
}
