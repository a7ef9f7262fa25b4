using System.Collections.Generic;
using Velsara.Pdf.Providers.CustomerAndSupplier;

namespace Velsara.Pdf.Model.DemandForPayments
{
    /// <summary>
    /// The unpaid documents of one customer, one group per currency.
    /// </summary>
    public class DemandForPaymentsByCustomerModel
    {
        public CustomerModel CustomerModel { get; set; }

        /// <summary>
        /// Account the customer is asked to pay to.
        /// </summary>
        public BankAccountModel BankAccount { get; set; }

        public List<DemandForPaymentsWithCurrencyModel> DemadnForPaymentByCurrency { get; set; } = new List<DemandForPaymentsWithCurrencyModel>();
    }
}
