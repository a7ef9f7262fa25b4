using System;

namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - order received
    /// </summary>
    public class PrintableReceivedOrder : PrintableAccountableDocument
    {
        /// <summary>
        /// External document number.
        /// </summary>
        public string Document { get; set; }
        /// <summary>
        /// Date of registration.
        /// </summary>
        public DateTimeOffset DateRegistration { get; set; }
    }
}
