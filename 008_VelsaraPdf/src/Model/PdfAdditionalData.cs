using System.Collections.Generic;
using System.Globalization;

namespace Velsara.Pdf.Model
{
    /// <summary>
    /// Data printed on a document that the document itself does not hold: printing culture and
    /// the way of payment.
    /// </summary>
    public class PdfAdditionalData
    {
        /// <summary>
        /// Culture the texts are printed in.
        /// </summary>
        public CultureInfo PdfPrintingCultureInfo { get; set; }

        /// <summary>
        /// Code of the payment type (cash, transfer, creditCard, ...).
        /// </summary>
        public string PaymentTypeCode { get; set; }

        public string PaymentTypeName { get; set; }

        /// <summary>
        /// Payments of a sale voucher; null when there are none to print.
        /// </summary>
        public List<SaleVoucherPaymentTypePdfInfo> SaleVoucherPaymentTypes { get; set; }
    }
}
