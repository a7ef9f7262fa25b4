/*
 * Builds the PDF of a cash-box document by supplying every field the base PdfInvoice asks for.
 * Supplier fields come from the active company, issuer and print switches from the company
 * settings, and customer, number, date and note from the document. The constructor stores the
 * document and the VAT rates and then calls InitAndCreatePdf, which reads these overrides while
 * the PDF is made. The company and settings are each fetched on first use and then kept for the
 * rest of the object's life. The document type decides the headline text, the parsed type and the
 * file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Constants;
using ralsaLio.Models.Documents;
using ralsaLio.Utils;
using ralsaLio.Utils.Calculations;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Types.Sized;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Model;
using Velsara.Pdf.PDF;

namespace ralsaLio.Export
{
    /// <summary>
    /// A4 PDF of a cash-box document (sale voucher, deposit, withdrawal, issue slip) with VAT: the
    /// supplier from the active company and its settings, the customer, items and totals from the
    /// document. The PDF is built by the constructor.
    /// </summary>
    public abstract class KasaPdfInvoice<TDocument, TItem> : PdfInvoice
        where TDocument : IDocument
    {
        private Models.Company company;
        private Models.Settings settings;

        protected KasaPdfInvoice(TDocument document, PdfAdditionalData pdfAdditionalData, Dictionary<string, object> context)
            : base(pdfAdditionalData, context, LanguageTypeEnum.Czech)
        {
            Document = document;
            // The rates are also filled before InitAndCreatePdf, so the list is ready for any code
            // the build runs.
            VatRateItems = CalculationHelper.VatRateItems().ToList();
            // The document must be set first: building the PDF reads it through the overrides.
            InitAndCreatePdf();
        }

        protected TDocument Document { get; }

        /// <summary>
        /// The VAT rates, for the rate percentages of the items.
        /// </summary>
        protected List<VatRateItem> VatRateItems { get; }

        /// <summary>
        /// Read once, so every field of one PDF comes from the same company and settings.
        /// </summary>
        private Models.Company Company => company ??= CompanyCacheProvider.ActiveCompany;

        /// <summary>
        /// Fetched on first read and then kept, like Company, so the issuer name, issuer email and
        /// item print switches of one PDF all come from one settings object.
        /// </summary>
        private Models.Settings Settings => settings ??= CompanyCacheProvider.Settings;

        /// <summary>
        /// Any payer type other than VatPayer counts as a non-payer; InvoiceDokladPopisek uses this
        /// to decide whether the headline names a tax document.
        /// </summary>
        protected override bool IsNonVatPayer => Company.PayerType != PayerType.VatPayer;

        /// <summary>
        /// The supplier text fields turn a null company value into an empty string, so the layout
        /// always gets text. DIC, CompanyRegister and the images pass their values on as they are.
        /// </summary>
        public override string NazevFirmy => Company.CompanyNameWithAffix ?? string.Empty;

        public override string Ulice => Company.Street ?? string.Empty;

        public override string Number => Company.Number ?? string.Empty;

        public override string PSC => Company.Zip ?? string.Empty;

        public override string Mesto => Company.City ?? string.Empty;

        public override string IC => Company.IdentificationNumber ?? string.Empty;

        /// <summary>
        /// Left out (null) where the print helper says so from the date, payer type and items.
        /// </summary>
        public override string DIC =>
            RalsaLioPrintHelper.HideTaxIdentificationNumber(Document.Date, Company.PayerType, Document.Items) ? null : Company.TaxIdentificationNumber;

        /// <summary>
        /// Always empty, as is the customer's IcDphOdberatel below.
        /// </summary>
        public override string ICDPH => string.Empty;

        public override string Telefon => Company.Phone ?? string.Empty;

        public override string Mobil => Company.MobilePhone ?? string.Empty;

        public override string Email => Company.Email ?? string.Empty;

        public override string WWW => Company.Web ?? string.Empty;

        /// <summary>
        /// A new ImageSupport is made on each read, wrapping the company's raw bytes; Stamp works
        /// the same way.
        /// </summary>
        protected override ImageSupport Logo => new ImageSupport { ImageBytes = Company.Logo, ImageType = ImageType.ImageBytes };

        protected override ImageSupport Stamp => new ImageSupport { ImageBytes = Company.Stamp, ImageType = ImageType.ImageBytes };

        protected override string CompanyRegister => Company.Register;

        public override string CisloDokladu => Document.DocumentNumber ?? string.Empty;

        /// <summary>
        /// Takes the clock time of the document's DateTimeOffset and drops its offset.
        /// </summary>
        public override DateTime DatVystav => Document.Date.DateTime;

        public override string IcOdberatel => Document.IdentificationNumber ?? string.Empty;

        public override string DicOdberatel => Document.TaxIdentificationNumber ?? string.Empty;

        public override string IcDphOdberatel => string.Empty;

        public override string SpolecnostOdberatel => Document.CompanyName ?? string.Empty;

        public override string UtvarOdberatel => Document.Division ?? string.Empty;

        public override string JmenoOdberatel => Document.Name ?? string.Empty;

        public override string UliceOdberatel => Document.Street ?? string.Empty;

        public override string PscOdberatel => Document.Zip ?? string.Empty;

        public override string MestoOdberatel => Document.City ?? string.Empty;

        public override string ZemeOdberatel => Document.Country ?? string.Empty;

        public override string TelefonOdberatel => Document.Phone ?? string.Empty;

        public override string MobilOdberatel => Document.MobilePhone ?? string.Empty;

        /// <summary>
        /// The issuer's name and email come from the cached settings through the shared helpers,
        /// and the helpers also decide whether that email is printed.
        /// </summary>
        public override string JmenoVystavil => PdfInvoiceHelpers.GetIssuedName(Settings);

        public override string EmailVystavil => PdfInvoiceHelpers.GetIssuedEmail(Settings);

        public override bool IsEmailOnInvoicePrinted => PdfInvoiceHelpers.IsIssueEmailPrinted(Settings);

        public override string Poznamka => Document.Note ?? string.Empty;

        protected override string FooterCreatedInLabel => FormattedSharedStrings.GetLocalizedFooterCreatedInLabel(PdfCultureInfo);

        protected override bool CreateLinkToWeb => false;

        protected override string WebAddress => string.Empty;

        protected override string WebAddressWithHttp => string.Empty;

        /// <summary>
        /// Print switches for item rows, read from the cached settings. The item table passes
        /// IsStockItemChildPrintingAllowed on when it turns items into rows.
        /// </summary>
        public override bool IsStockItemChildPrintingAllowed => Settings.IsStockItemChildPrintingAllowed;

        public override bool IsItemTemplateCodePrinted => Settings.IsItemCodePrinted;

        public override bool IsDocumentItemNotePrinted => Settings.IsItemNotePrinted;

        protected override bool AddRowToCustomerSection { get; set; }

        public override DocumentTypeEnum DocumentTypeParsed
        {
            get
            {
                // Deposit, withdrawal and issue slip each have their own value; a sale voucher and
                // any type not listed here fall to Vse.
                switch (Document.DocumentType)
                {
                    case NumericalSeriesDocumentType.Deposit:
                        return DocumentTypeEnum.Pove;
                    case NumericalSeriesDocumentType.Withdrawal:
                        return DocumentTypeEnum.Dpob;
                    case NumericalSeriesDocumentType.IssueSlip:
                        return DocumentTypeEnum.Pki;
                    default:
                        return DocumentTypeEnum.Vse;
                }
            }
        }

        /// <summary>
        /// Document name and number in the headline; a VAT payer's document with VAT is a tax
        /// document.
        /// </summary>
        protected override string InvoiceDokladPopisek
        {
            get
            {
                // A VAT payer printing with VAT gets the tax-document key, for example
                // VatPayerDepositNumberOf for a deposit. The non-payer subclass sets WithVat to
                // false, so a deposit there uses DepositNumberOf.
                var taxDocument = WithVat && !IsNonVatPayer;
                string key;
                switch (Document.DocumentType)
                {
                    case NumericalSeriesDocumentType.Deposit:
                        key = taxDocument ? "VatPayerDepositNumberOf" : "DepositNumberOf";
                        break;
                    case NumericalSeriesDocumentType.Withdrawal:
                        key = taxDocument ? "VatPayerWithdrawalNumberOf" : "WithdrawalNumberOf";
                        break;
                    case NumericalSeriesDocumentType.IssueSlip:
                        // An issue slip uses the same key whether or not it is a tax document.
                        key = "IssueSlipNumber";
                        break;
                    default:
                        key = taxDocument ? "VatPayerSaleVoucherNumberOf" : "SaleVoucherNumberOf";
                        break;
                }

                // The localized text for the key, a space, then the document number; an empty
                // number leaves a trailing space.
                return GetLocalizedString(key) + " " + CisloDokladu;
            }
        }

        public override string GetFileName()
        {
            string key;
            // The same cases as the headline, but without the tax-document split, so a VAT payer's
            // file and a non-payer's file for one document get the same name.
            switch (Document.DocumentType)
            {
                case NumericalSeriesDocumentType.Deposit:
                    key = "ExportDepositName";
                    break;
                case NumericalSeriesDocumentType.Withdrawal:
                    key = "ExportWithdrawlName";
                    break;
                case NumericalSeriesDocumentType.IssueSlip:
                    key = "ExportIssueSlipName";
                    break;
                default:
                    key = "ExportSaleVoucherName";
                    break;
            }

            // For example, the localized export name, an underscore, then the number "V0012"; an
            // empty number leaves the name ending in the underscore.
            return $"{GetLocalizedString(key)}_{CisloDokladu}";
        }
    }
}
