namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - accountable document
    /// </summary>
    public class PrintableAccountableDocument : PrintableDocument
    {
        /// <summary>
        /// Order number.
        /// </summary>
        public string NumberOrder { get; set; }
        /// <summary>
        /// Order date.
        /// </summary>
        public System.DateTime? DateOrder { get; set; }
        /// <summary>
        /// EET/RKP related data
        /// </summary>
        public PrintableEetData EetData { get; set; }
    }
}
