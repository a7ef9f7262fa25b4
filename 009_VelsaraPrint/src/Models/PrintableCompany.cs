/*
 * Holds the issuing company's identity, contact, cash box and free text data for a printed
 * document. It only stores values and contains no logic.
 */
namespace Velsara.Print.Models
{
    /// <summary>
    /// Class represents a printable data object - company
    /// </summary>
    public class PrintableCompany
    {
        public string IdentificationNumber { get; set; }
        public string TaxIdentificationNumber { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string Number { get; set; }
        public string Zip { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
        public string Fax { get; set; }
        public string Email { get; set; }
        public string Web { get; set; }
        //EET business premises text
        public string BusinessPremises { get; set; }
        /// <summary>
        /// The cash box address and contact fields are kept separately from the company's Street,
        /// Zip, City, Phone, MobilePhone and Email above.
        /// </summary>
        public string CashBoxStreet { get; set; }
        public string CashBoxZip { get; set; }
        public string CashBoxCity { get; set; }
        public string CashBoxPhone { get; set; }
        public string CashBoxMobilPhone { get; set; }
        public string CashBoxEmail { get; set; }
        public string Text { get; set; }
        public string Footer { get; set; }
        /// <summary>
        /// IsVatPayer is a plain flag, and no property of this class depends on it.
        /// </summary>
        public bool IsVatPayer { get; set; }
        public string Register { get; set; }
        public string InvWarning { get; set; }
    }
}
