namespace Velsara.Print.Models
{
    /// <summary>
    /// Class represents a printable data object - bank account
    /// </summary>
    public class PrintableBankAccount
    {
        /// <summary>
        /// Plain text values copied onto the printout as they are. None of them is checked or
        /// formatted here.
        /// </summary>
        public string Name { get; set; }
        public string AccountNo { get; set; }
        public string BankCode { get; set; }
        public string Swift { get; set; }
        public string BankName { get; set; }
        public string Iban { get; set; }
    }
}
