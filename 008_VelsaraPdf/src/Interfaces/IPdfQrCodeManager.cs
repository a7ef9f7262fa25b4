namespace Velsara.Pdf.Interfaces
{
    /// <summary>
    /// Makes the payment QR code of a document.
    /// </summary>
    public interface IPdfQrCodeManager
    {
        /// <summary>
        /// Encodes the text; a null label takes the default caption for a QR invoice, with or
        /// without payment.
        /// </summary>
        void InitializeData(string label, string qrCodeText, bool withPayment);
    }
}
