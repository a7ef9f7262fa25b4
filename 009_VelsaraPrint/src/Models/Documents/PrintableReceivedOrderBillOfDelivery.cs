namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - received order bill of delivery
    /// </summary>
    public class PrintableReceivedOrderBillOfDelivery : PrintableDocumentBillOfDelivery { }
}
