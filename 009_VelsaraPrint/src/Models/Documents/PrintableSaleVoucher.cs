using System;
using System.Collections.Generic;
using Velsara.Print.DataTypes;
using Velsara.Print.Models.Interfaces;

namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - sale voucher
    /// </summary>
    public class PrintableSaleVoucher : PrintableAccountableDocument, IPrintableSaleVoucher
    {
        /// <summary>
        /// Tax date.
        /// </summary>
        public DateTime? DateTax { get; set; }
        /// <summary>
        /// All payment methods that are used to pay in a document.
        /// </summary>
        public List<PaymentTypePrintInfo> PaymentTypePrintInfos { get; set; }
        /// <summary>
        /// Is returned money calculated from amount in ticket payment type.
        /// </summary>
        public bool IsReturnedAmountCalculatedFromTicketPaymentType { get; set; } = true;
    }
}
