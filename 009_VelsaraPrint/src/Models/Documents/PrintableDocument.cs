using System;
using System.Collections.ObjectModel;
using Velsara.Common.Interfaces;
using Velsara.Print.DataTypes;
using Velsara.Print.Models.Interfaces;

namespace Velsara.Print.Models.Documents
{
    /// <summary>
    /// Class represents a printable data object - document
    /// </summary>
    public class PrintableDocument : IPrintDataContainer
    {
        #region Main properties

        /// <summary>
        /// Document name
        /// </summary>
        public string DocumentName { get; set; }

        /// <summary>
        /// If set also document number is printed
        /// </summary>
        public string DocumentNumber { get; set; }
        /// <summary>
        /// Date of creation
        /// </summary>
        public DateTimeOffset Date { get; set; }
        /// <summary>
        /// After the document number is specified
        /// </summary>
        public string DocumentText { get; set; }
        /// <summary>
        /// Notes to document
        /// </summary>
        public string Note { get; set; }
        /// <summary>
        /// Issuer of the document
        /// </summary>
        public string Issuer { get; set; }
        /// <summary>
        /// The issuing user name
        /// </summary>
        public string IssuerUserName { get; set; }
        /// <summary>
        /// Payment type used within given transaction.
        /// </summary>
        public PaymentTypePrintInfo PaymentMethod { get; set; }
        /// <summary>
        /// Is document in foreign currency
        /// </summary>
        public bool IsDocumentInForeignCurrency => ExchangeRate.HasValue && ExchangeRateQuantity.HasValue;
        /// <summary>
        /// Info if payment type is on foreign currency.
        /// </summary>
        public bool IsPaymentTypeInForeignCurrency { get; set; }
        /// <summary>
        /// Amount given by customer.
        /// </summary>
        public decimal AcceptedAmount { get; set; }
        /// <summary>
        /// Amount given by customer in CZK.
        /// </summary>
        public decimal AcceptedAmountInCzk { get; set; }
        /// <summary>
        /// Rounding
        /// </summary>
        public decimal Rounding { get; set; }
        /// <summary>
        /// Is cash transaction with liquidation
        /// </summary>
        public bool IsCashTransactionWithLiquidation { get; set; }
        /// <summary>
        /// Is StockItem completOrSuite child subitem printing allowed
        /// </summary>
        public bool IsStockItemChildPrintingAllowed { get; set; }
        /// <summary>
        /// Is document item note printed
        /// </summary>
        public bool IsDocumentItemNotePrinted { get; set; }
        /// <summary>
        /// Is item template code printed
        /// </summary>
        public bool IsItemTemplateCodePrinted { get; set; }
        /// <summary>
        /// Is email on invoice printed
        /// </summary>
        public bool IsEmailOnInvoicePrinted { get; set; }
        /// <summary>
        /// Exchange rate value
        /// </summary>
        public decimal? ExchangeRate { get; set; }
        /// <summary>
        /// Exchange rate quantity / base
        /// </summary>
        public int? ExchangeRateQuantity { get; set; }
        /// <summary>
        /// Total price in the foreign currency
        /// </summary>
        public decimal TotalPriceInForeignCurrency { get; set; }
        /// <summary>
        /// Used ForeignCurrency.ForeignCurrencyCode
        /// </summary>
        public string Currency { get; set; }
        /// <summary>
        /// Rounding amount in the foreign currency
        /// </summary>
        public decimal RoundingAmountInForeignCurrency { get; set; }
        #endregion
        #region Sum properties
        /// <summary>
        /// Total amount of document items
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// Total amount with the high VAT rate
        /// </summary>
        public decimal PriceHigh { get; set; }
        /// <summary>
        /// Total VAT of the high VAT rate
        /// </summary>
        public decimal PriceHighVat { get; set; }
        /// <summary>
        /// Total amount with the low VAT rate
        /// </summary>
        public decimal PriceLow { get; set; }
        /// <summary>
        /// Total VAT of the low VAT rate
        /// </summary>
        public decimal PriceLowVat { get; set; }
        /// <summary>
        /// Total amount with the third VAT rate
        /// </summary>
        public decimal PriceThird { get; set; }
        /// <summary>
        /// Total VAT of the third VAT rate
        /// </summary>
        public decimal PriceThirdVat { get; set; }
        /// <summary>
        /// Total amount of document
        /// </summary>
        public decimal TotalPrice { get; set; }
        #endregion
        #region Company properties

        /// <summary>
        /// Business partner ID in given program.
        /// </summary>
        public Guid? BusinessPartnerId { get; set; }
        /// <summary>
        /// Name of the company
        /// </summary>
        public string CompanyName { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Division in the company
        /// </summary>
        public string Division { get; set; }
        /// <summary>
        /// Customers place of residence
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// Customers street
        /// </summary>
        public string Street { get; set; }
        /// <summary>
        /// Customers zip
        /// </summary>
        public string Zip { get; set; }
        /// <summary>
        /// Customers identification number
        /// </summary>
        public string IdentificationNumber { get; set; }
        /// <summary>
        /// Customers VAT identification number
        /// </summary>
        public string TaxIdentificationNumber { get; set; }
        #endregion
        #region Company
        /// <summary>
        /// Issuing company of the document
        /// </summary>
        public PrintableCompany Company { get; set; }
        #endregion
        #region Items collection
        /// <summary>
        /// Items of the document
        /// </summary>
        public Collection<PrintableDocumentItem> Items { get; set; }
        /// <summary>
        /// Set from choice of bill of delivery document type
        /// </summary>
        public bool IsReverseChargePrintAllowed { get; set; }
        #endregion
        /// <summary>
        /// Starts with an empty item list, so printing code can loop over Items without a null
        /// check.
        /// </summary>
        public PrintableDocument()
        {
            // A Collection rather than an array, so callers can add items after construction.
            // Setting Items to null later removes this guarantee.
            Items = new Collection<PrintableDocumentItem>();
        }

    }
}
