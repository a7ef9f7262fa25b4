namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - advance invoice
    /// </summary>
    public class PrintableAdvanceInvoice : PrintableDocumentWithLiquidations { }
}
