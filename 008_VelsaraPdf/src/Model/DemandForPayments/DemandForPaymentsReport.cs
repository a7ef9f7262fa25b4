using System.Collections.Generic;
using Velsara.Pdf.Providers.CustomerAndSupplier;

namespace Velsara.Pdf.Model.DemandForPayments
{
    /// <summary>
    /// Data of the demand for payment: the supplier and, per customer, the unpaid documents.
    /// </summary>
    public class DemandForPaymentsReport : ReportBase
    {
        public SupplierModel SupplierModel { get; set; }

        /// <summary>
        /// Text printed under the customer block, above the documents.
        /// </summary>
        public string CollectiveDemandEmailText { get; set; }

        public List<DemandForPaymentsByCustomerModel> DemandForPaymentsByCustomerList { get; set; } = new List<DemandForPaymentsByCustomerModel>();
    }
}
