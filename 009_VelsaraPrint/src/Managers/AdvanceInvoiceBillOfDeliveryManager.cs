using Velsara.Print.Models.Documents;

namespace Velsara.Print.Managers
{
    /// <summary>
    /// Manager class for printing a business document - advance invoice bill of delivery
    /// </summary>
    public class AdvanceInvoiceBillOfDeliveryManager : BillOfDeliveryPrintManager<PrintableInvoiceBillOfDelivery>
    {
        /// <summary>
        /// The localized "BillOfDelivery" title is used as the document name.
        /// </summary>
        protected override string GetDocumentName(PrintableInvoiceBillOfDelivery document)
        {
            return GetLocalizedString("BillOfDelivery");
        }
    }
}
