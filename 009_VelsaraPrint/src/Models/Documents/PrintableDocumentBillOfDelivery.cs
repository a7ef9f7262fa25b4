using Velsara.Print.Models.Interfaces;

namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - document bill of delivery
    /// </summary>
    public class PrintableDocumentBillOfDelivery : PrintableDocument, IPrintableDocumentBillOfDelivery { }
}
