/*
 * XName values for bank-account XML elements, mostly in the Bka namespace, with the list element
 * in Lst.
 */
namespace ralsaLio.Constants.Xml
{
    using System.Xml.Linq;

    public class BankAccountXmlName
    {
        private const string BankAccount = "bankAccount";
        /// <summary>
        /// The only public local name here, so other code can use the bare string; the others are
        /// reachable only through their XName fields.
        /// </summary>
        public const string BankAccountHeader = "bankAccountHeader";
        private const string NumberAccount = "numberAccount";
        private const string CodeBank = "codeBank";
        private const string NameBank = "nameBank";
        private const string Iban = "IBAN";
        private const string Swift = "SWIFT";
        private const string PayTerminal = "payTerminal";
        private const string Cancelled = "cancelled";

        /// <summary>
        /// The Lst element takes the "bankAccount" local name; this class builds no Bka counterpart
        /// for it.
        /// </summary>
        public static readonly XName LstBankAccount = XmlNamespace.LstNamespace + BankAccount;
        public static readonly XName BkaBankAccountHeader = XmlNamespace.BkaNamespace + BankAccountHeader;
        public static readonly XName BkaId = XmlNamespace.BkaNamespace + CommonXmlName.Id;
        /// <summary>
        /// Id and Ids both come from CommonXmlName and differ only by the trailing "s".
        /// </summary>
        public static readonly XName BkaIds = XmlNamespace.BkaNamespace + CommonXmlName.Ids;
        public static readonly XName BkaNumberAccount = XmlNamespace.BkaNamespace + NumberAccount;
        public static readonly XName BkaCodeBank = XmlNamespace.BkaNamespace + CodeBank;
        public static readonly XName BkaNameBank = XmlNamespace.BkaNamespace + NameBank;
        public static readonly XName BkaIban = XmlNamespace.BkaNamespace + Iban;
        public static readonly XName BkaSwift = XmlNamespace.BkaNamespace + Swift;
        public static readonly XName BkaPayTerminal = XmlNamespace.BkaNamespace + PayTerminal;
        public static readonly XName BkaCancelled = XmlNamespace.BkaNamespace + Cancelled;
    }
}
