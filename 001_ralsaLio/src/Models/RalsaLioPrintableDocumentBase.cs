/*
 * Turns a stored document and its items into a printable model for the print library. The derived
 * class supplies the payment method through GetPaymentMethodForPrint, which the constructor calls
 * first because the payment info and the foreign-currency flag read it. A single object
 * initializer then copies the header, the VAT-band totals, the print settings, the items and the
 * active company. Subclasses adjust PrintableDocument after this constructor returns.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Velsara.Common.Extensions;
using Velsara.Print.DataTypes;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;
using ralsaLio.Constants;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Extensions;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils;

namespace ralsaLio.Models
{
    public abstract class RalsaLioPrintableDocumentBase<TDocument, TDocumentItem, TPrintableDocument>
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
        where TPrintableDocument : PrintableDocument, new()
    {
        /// <summary>
        /// Set once in the constructor; null gives no payment info and a false foreign-currency
        /// flag.
        /// </summary>
        private PaymentMethod PaymentMethodForPrint { get; }
        public TPrintableDocument PrintableDocument { get; }

        /// <summary>
        /// Called from the base constructor before any derived constructor body runs, so an
        /// override can rely only on the document argument.
        /// </summary>
        protected abstract PaymentMethod GetPaymentMethodForPrint(TDocument document);

        /// <summary>
        /// The printed Price is the document price plus its rounding, so 99.60 plus 0.40 gives
        /// 100.00, while TotalPrice is copied as stored. Email printing is always on, and the
        /// company comes from CompanyCacheProvider.ActiveCompany, not from the document.
        /// </summary>
        protected RalsaLioPrintableDocumentBase(TDocument document, Settings settings)
        {
            PaymentMethodForPrint = GetPaymentMethodForPrint(document);

            // General
            PrintableDocument = new TPrintableDocument
            {
                DocumentNumber = document.DocumentNumber,
                Date = document.Date,
                DocumentText = document.Text,
                Price = document.Price + document.RoundingAmount,
                PriceHigh = document.PriceHigh,
                PriceHighVat = document.PriceHighVat,
                PriceLow = document.PriceLow,
                PriceLowVat = document.PriceLowVat,
                PriceThird = document.PriceThird,
                PriceThirdVat = document.PriceThirdVat,
                TotalPrice = document.TotalPrice,
                BusinessPartnerId = document.BusinessPartnerId,
                CompanyName = document.CompanyName,
                Name = document.Name,
                Division = document.Division,
                City = document.City,
                Street = document.Street,
                Zip = document.Zip,
                IdentificationNumber = document.IdentificationNumber,
                TaxIdentificationNumber = document.TaxIdentificationNumber,
                Note = document.Note,
                PaymentMethod = GetPaymentTypePrintInfo(),
                IsPaymentTypeInForeignCurrency = PaymentMethodForPrint?.PaymentType ==
                                                 PaymentType.foreignCurrency,
                Rounding = document.RoundingAmount,
                IsStockItemChildPrintingAllowed = settings.IsStockItemChildPrintingAllowed,
                IsDocumentItemNotePrinted = settings.IsItemNotePrinted,
                IsItemTemplateCodePrinted = settings.IsItemCodePrinted,
                IsEmailOnInvoicePrinted = true,
                Items = GetPrintableDocumentItems(document),
                Company = GetPrintableCompany(document, CompanyCacheProvider.ActiveCompany)
            };
        }

        /// <summary>
        /// Gives the method's name, with its PaymentType enum name as the code.
        /// </summary>
        private PaymentTypePrintInfo GetPaymentTypePrintInfo()
        {
            if (PaymentMethodForPrint == null)
            {
                return null;
            }

            return new PaymentTypePrintInfo
            {
                Name = PaymentMethodForPrint.Name,
                Code = PaymentMethodForPrint.PaymentType.ToString()
            };
        }

        /// <summary>
        /// Builds one printable line per document item, in item order. ParentItemId is kept only
        /// for items in a suite or complet relation, so other items print at the top level even if
        /// they store a parent. IsCompletOrSuite marks a parent by its template type, and
        /// IsCompletOrSuiteItem marks the child. Every line shows price and VAT and has ShowItem
        /// false.
        /// </summary>
        private Collection<PrintableDocumentItem> GetPrintableDocumentItems(TDocument document)
        {
            var printableDocumentItemCollection = new Collection<PrintableDocumentItem>();

            foreach (var item in document.Items)
            {
                printableDocumentItemCollection.Add(new PrintableDocumentItem
                {
                    Id = item.Id,
                    ParentItemId = item.RelationType.In((int)DocumentItemRelationType.SuiteRelation, (int)DocumentItemRelationType.CompletRelation)
                        ? item.ParentItemId
                        : null,
                    Code = item.Code,
                    Text = item.Text,
                    Note = item.AdditionalText,
                    VatRate = item.VatRate,
                    Quantity = item.Quantity,
                    UnitPrice = item.UnitPrice,
                    Price = item.Price,
                    Vat = item.Vat,
                    DiscountPercentage = item.DiscountPercentage,
                    UnitOfMeasurement = item.UnitOfMeasurement,
                    IsCompletOrSuite = item.ItemTemplateType.In((int)StockItemType.Complet, (int)StockItemType.Suite),
                    IsCompletOrSuiteItem = item.RelationType.In((int)DocumentItemRelationType.SuiteRelation, (int)DocumentItemRelationType.CompletRelation),
                    ShowPriceAndVat = true,
                    ShowItem = false,
                    IsVatIncluded = item.IsVatIncluded
                });
            }

            return printableDocumentItemCollection;
        }

        /// <summary>
        /// The tax identification number is left out whenever HideTaxIdentificationNumber returns
        /// true for the document date, payer type and items. IsVatPayer is true only for
        /// PayerType.VatPayer.
        /// </summary>
        private PrintableCompany GetPrintableCompany(TDocument document, Company company)
        {
            return new PrintableCompany
            {
                IdentificationNumber = company.IdentificationNumber,
                TaxIdentificationNumber = RalsaLioPrintHelper.HideTaxIdentificationNumber(document.Date,
                    company.PayerType, document.Items)
                    ? null
                    : company.TaxIdentificationNumber,
                Name = company.CompanyNameWithAffix,
                Street = company.Street,
                Number = company.Number,
                Zip = company.Zip,
                City = company.City,
                Phone = company.Phone,
                MobilePhone = company.MobilePhone,
                Fax = company.Fax,
                Email = company.Email,
                Web = company.Web,
                BusinessPremises = company.BusinessPremises,
                CashBoxZip = company.CashBoxZip,
                CashBoxCity = company.CashBoxCity,
                CashBoxStreet = company.CashBoxStreet,
                CashBoxPhone = company.CashBoxPhone,
                CashBoxMobilPhone = company.CashBoxMobilePhone,
                CashBoxEmail = company.CashBoxEmail,
                Text = company.Text,
                Footer = company.Footer,
                IsVatPayer = company.PayerType == PayerType.VatPayer,
                Register = company.Register
            };
        }
    }
}
