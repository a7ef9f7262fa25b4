namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - issue slip bill of delivery
    /// </summary>
    public class PrintableIssueSlipBillOfDelivery : PrintableDocumentBillOfDelivery { }
}
