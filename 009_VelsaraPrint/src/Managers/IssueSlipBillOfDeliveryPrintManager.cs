using Velsara.Common.Extensions;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Represents print manager for prints of type Issue slip bill of delivery.
    /// </summary>
    public class IssueSlipBillOfDeliveryPrintManager : BillOfDeliveryPrintManager<PrintableIssueSlipBillOfDelivery>
    {
        #region Protected methods

        /// <summary>
        /// Returns document name.
        /// </summary>
        protected override string GetDocumentName(PrintableIssueSlipBillOfDelivery document)
        {
            // Shares the "BillOfDelivery" title with the received order bill of delivery, so the
            // two print with the same name.
            return GetLocalizedString("BillOfDelivery");
        }

        #endregion
    }
}
