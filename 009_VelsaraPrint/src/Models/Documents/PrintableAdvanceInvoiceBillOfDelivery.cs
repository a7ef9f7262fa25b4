namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - advance invoice bill of delivery
    /// </summary>
    public class PrintableAdvanceInvoiceBillOfDelivery : PrintableDocumentBillOfDelivery { }
}
