namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - issue slip
    /// </summary>
    public class PrintableIssueSlip : PrintableDocument
    {
        /// <summary>
        /// Order number.
        /// </summary>
        public string NumberOrder { get; set; }
        /// <summary>
        /// Order date.
        /// </summary>
        public System.DateTime? DateOrder { get; set; }
    }
}
