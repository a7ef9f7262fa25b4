/*
 * Two string message keys whose values repeat their field names exactly.
 */
namespace ralsaLio.Constants
{
    /// <summary>
    /// Class for messages. 
    /// </summary>
    public class Messages
    {
        public const string StartPackageUriSet = "StartPackageUriSet";
        public const string UsbPrinterAttached = "UsbPrinterAttached";
    }
}
