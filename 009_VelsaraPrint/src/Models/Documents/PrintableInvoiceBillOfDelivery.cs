namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - invoice bill of delivery
    /// </summary>
    public class PrintableInvoiceBillOfDelivery : PrintableDocumentBillOfDelivery { }
}
