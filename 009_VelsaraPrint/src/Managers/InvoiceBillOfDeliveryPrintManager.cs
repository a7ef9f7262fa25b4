using Velsara.Common.Extensions;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Represents print manager for prints of type Invoice bill of delivery.
    /// </summary>
    public class InvoiceBillOfDeliveryPrintManager : BillOfDeliveryPrintManager<PrintableInvoiceBillOfDelivery>
    {
        #region Protected methods

        /// <summary>
        /// Returns name of document.
        /// </summary>
        protected override string GetDocumentName(PrintableInvoiceBillOfDelivery document)
        {
            // Uses its own localized title, while the other bill-of-delivery managers share the
            // "BillOfDelivery" title.
            return GetLocalizedString("InvoiceBillOfDelivery");
        }

        #endregion
    }
}
