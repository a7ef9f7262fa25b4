using System;

namespace Velsara.Pdf.Model.DemandForPayments
{
    /// <summary>
    /// One unpaid document in a demand for payment.
    /// </summary>
    public class DemandForPaymentModel
    {
        /// <summary>
        /// Date of the demand the document is listed under.
        /// </summary>
        public DateTime DemandForPaymentDate { get; set; }

        /// <summary>
        /// Order the document belongs to; documents are grouped by it.
        /// </summary>
        public string Order { get; set; }

        public string DocumentNumber { get; set; }

        public string VarSym { get; set; }

        public DateTime DateDue { get; set; }

        /// <summary>
        /// Days past the due date.
        /// </summary>
        public int NumberOfDatesAfterDue { get; set; }

        public decimal DemandForPaymentAmountInDocumentCurrency { get; set; }

        public decimal AmounToPay { get; set; }
    }
}
