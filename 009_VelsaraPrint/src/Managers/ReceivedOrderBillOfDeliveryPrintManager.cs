using Velsara.Common.Extensions;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Represents print manager for prints of type Received order bill of delivery.
    /// </summary>
    public class ReceivedOrderBillOfDeliveryPrintManager : BillOfDeliveryPrintManager<PrintableReceivedOrderBillOfDelivery>
    {
        #region Protected methods

        /// <summary>
        /// Returns name of the document.
        /// </summary>
        protected override string GetDocumentName(PrintableReceivedOrderBillOfDelivery document)
        {
            // Shares the "BillOfDelivery" title with the issue slip bill of delivery, so the
            // printed name does not tell the two apart.
            return GetLocalizedString("BillOfDelivery");
        }

        #endregion
    }
}
