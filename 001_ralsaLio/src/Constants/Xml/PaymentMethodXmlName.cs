/*
 * Provides the XNames for payment-method entries. LstPayment is in XmlNamespace.LstNamespace, and
 * every other name is in XmlNamespace.PayNamespace. All the string constants are private, so the
 * XName fields are the only way other code can reach these names. The fields are built once, when
 * the class is first used.
 */
using System.Xml.Linq;

namespace ralsaLio.Constants.Xml
{
    public class PaymentMethodXmlName
    {
        private const string Payment = "payment";
        private const string PaymentHeader = "paymentHeader";
        private const string PaymentType = "paymentType";
        private const string CashDefault = "cashDefault";
        private const string UseInSales = "useInSales";
        private const string UseInOtherAgendas = "useInOtherAgendas";
        private const string Ticket = "ticket";
        private const string Value = "value";
        private const string Rate = "rate";
        private const string Amount = "amount";
        private const string RateAutomaticaly = "rateAutomaticaly";
        private const string ForeignCurrency = "foreignCurrency";
        private const string Eet = "eet";

        public static readonly XName LstPayment = XmlNamespace.LstNamespace + Payment;
        public static readonly XName PayPaymentHeader = XmlNamespace.PayNamespace + PaymentHeader;
        /// <summary>
        /// PayRate and PayAmount share the local names "rate" and "amount" with
        /// SaleVoucherXmlName.ProRate and ProAmount. The Pay namespace makes them different XNames.
        /// </summary>
        public static readonly XName PayForeignCurrency = XmlNamespace.PayNamespace + ForeignCurrency;
        /// <summary>
        /// PayId, PayName and PayText are built from literals, not constants.
        /// </summary>
        public static readonly XName PayId = XmlNamespace.PayNamespace + "id";
        public static readonly XName PayName = XmlNamespace.PayNamespace + "name";
        public static readonly XName PayText = XmlNamespace.PayNamespace + "text";
        public static readonly XName PayPaymentType = XmlNamespace.PayNamespace + PaymentType;
        public static readonly XName PayUseInSales = XmlNamespace.PayNamespace + UseInSales;
        public static readonly XName PayUseInOtherAgendas = XmlNamespace.PayNamespace + UseInOtherAgendas;
        public static readonly XName PayCashDefault = XmlNamespace.PayNamespace + CashDefault;
        public static readonly XName PayTicket = XmlNamespace.PayNamespace + Ticket;
        public static readonly XName PayValue = XmlNamespace.PayNamespace + Value;
        public static readonly XName PayRate = XmlNamespace.PayNamespace + Rate;
        public static readonly XName PayAmount = XmlNamespace.PayNamespace + Amount;
        /// <summary>
        /// The local name is "rateAutomaticaly" exactly as written; changing its spelling would
        /// stop it matching elements that use this form.
        /// </summary>
        public static readonly XName PayRateAutomaticaly = XmlNamespace.PayNamespace + RateAutomaticaly;
        /// <summary>
        /// The value here is lower-case "eet", while EetXmlName uses "EET"; apart from the
        /// namespace, the casing alone already makes these different names.
        /// </summary>
        public static readonly XName PayEet = XmlNamespace.PayNamespace + Eet;
    }
}
