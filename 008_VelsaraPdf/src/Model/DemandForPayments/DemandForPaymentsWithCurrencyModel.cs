using System.Collections.Generic;
using System.Linq;

namespace Velsara.Pdf.Model.DemandForPayments
{
    /// <summary>
    /// The unpaid documents of one customer in one currency.
    /// </summary>
    public class DemandForPaymentsWithCurrencyModel
    {
        public string CurrencySymbol { get; set; }

        public List<DemandForPaymentModel> DemandsForPayments { get; set; } = new List<DemandForPaymentModel>();

        /// <summary>
        /// What remains to be paid on all the documents.
        /// </summary>
        public decimal TotalAmount => DemandsForPayments.Sum(x => x.AmounToPay);
    }
}
