/*
 * Builds the XNames for accounting-form-of-payment entries. The list element is in
 * XmlNamespace.LstNamespace, while the header and its fields are in XmlNamespace.AfpNamespace.
 */
using System.Xml.Linq;
using ralsaLio.Constants.Xml;

namespace ralsaLio.Constants.Xml
{
    public class PaymentMethodAccountingXmlName
    {
        private const string AccountingFormOfPayment = "accountingFormOfPayment";
        /// <summary>
        /// This constant is public, unlike its neighbours, so the header's bare local name can be
        /// used without the namespace.
        /// </summary>
        public const string AccountingFormOfPaymentHeader = "accountingFormOfPaymentHeader";
        private const string AccountingDestination = "accountingDestination";
        private const string PaymentType = "paymentType";
        private const string Account = "account";
        private const string Centre = "centre";

        public static readonly XName LstAccountingFormOfPayment = XmlNamespace.LstNamespace + AccountingFormOfPayment;
        public static readonly XName AfpAccountingFormOfPaymentHeader = XmlNamespace.AfpNamespace + AccountingFormOfPaymentHeader;
        public static readonly XName AfpAccountingDestination = XmlNamespace.AfpNamespace + AccountingDestination;
        public static readonly XName AfpId = XmlNamespace.AfpNamespace + "id";
        public static readonly XName AfpPaymentType = XmlNamespace.AfpNamespace + PaymentType;
        public static readonly XName AfpAccount = XmlNamespace.AfpNamespace + Account;
        /// <summary>
        /// AfpCentre shares its local name with CompanyXmlName.KasaCentre; the Afp namespace keeps
        /// the two apart.
        /// </summary>
        public static readonly XName AfpCentre = XmlNamespace.AfpNamespace + Centre;
    }
}
