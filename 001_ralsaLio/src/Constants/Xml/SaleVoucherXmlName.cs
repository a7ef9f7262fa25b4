/*
 * Provides the XNames for sale-voucher payment data. All of them are in XmlNamespace.ProNamespace,
 * the same namespace as EetXmlName.ProEet. Each one comes from a private constant and is built
 * once when the class is first used, so these fields are the only names the class exposes.
 */
using System.Xml.Linq;
using ralsaLio.Constants.Xml;

namespace ralsaLio.Constants.Xml
{
    public class SaleVoucherXmlName
    {
        private const string ProdejkaType = "prodejkaType";
        private const string ProdejkaPayments = "prodejkaPayments";
        private const string PaymentType = "paymentType";
        private const string Date = "date";
        private const string Text = "text";
        private const string Validate = "validate";
        /// <summary>
        /// The member is called CashBox, but the local name is "kasa"; matching uses only the
        /// value.
        /// </summary>
        private const string CashBox = "kasa";
        private const string PaymentItem = "paymentItem";
        private const string Received = "received";
        private const string PaymentAdvanced = "paymentAdvanced";
        private const string PaymentTerminal = "paymentTerminal";
        private const string SymVar = "symVar";
        private const string Account = "account";
        private const string ValueFoodVoucher = "valueFoodVoucher";
        private const string Rate = "rate";
        private const string Amount = "amount";
        /// <summary>
        /// "EETItem" starts with upper-case letters, unlike the other values here; XML names are
        /// case-sensitive, so this casing must be kept.
        /// </summary>
        private const string EetItem = "EETItem";

        public static readonly XName ProProdejkaPayments = XmlNamespace.ProNamespace + ProdejkaPayments;
        public static readonly XName ProProdejkaType = XmlNamespace.ProNamespace + ProdejkaType;
        public static readonly XName ProPaymentType = XmlNamespace.ProNamespace + PaymentType;
        public static readonly XName ProDate = XmlNamespace.ProNamespace + Date;
        public static readonly XName ProText = XmlNamespace.ProNamespace + Text;
        public static readonly XName ProValidate = XmlNamespace.ProNamespace + Validate;
        public static readonly XName ProCashBox = XmlNamespace.ProNamespace + CashBox;
        public static readonly XName ProPaymentItem = XmlNamespace.ProNamespace + PaymentItem;
        public static readonly XName ProReceived = XmlNamespace.ProNamespace + Received;
        public static readonly XName ProPaymentAdvanced = XmlNamespace.ProNamespace + PaymentAdvanced;
        public static readonly XName ProPaymentTerminal = XmlNamespace.ProNamespace + PaymentTerminal;
        public static readonly XName ProSymVar = XmlNamespace.ProNamespace + SymVar;
        public static readonly XName ProAccount = XmlNamespace.ProNamespace + Account;
        public static readonly XName ProValueFoodVoucher = XmlNamespace.ProNamespace + ValueFoodVoucher;
        /// <summary>
        /// ProRate and ProAmount have the same local names as PayRate and PayAmount in
        /// PaymentMethodXmlName and LstRate in SellingPriceXmlName, but the Pro namespace makes
        /// each of them a separate XName.
        /// </summary>
        public static readonly XName ProRate = XmlNamespace.ProNamespace + Rate;
        public static readonly XName ProAmount = XmlNamespace.ProNamespace + Amount;
        public static readonly XName ProEetItem = XmlNamespace.ProNamespace + EetItem;
    }
}
