/*
 * PDF documents and item tables for sale vouchers, one pair for VAT payers and one for non-payers.
 * Both document classes fill the same header fields from the voucher's Eet properties and return
 * empty strings for CisloObjednavky and DenObjednavky. Each supplies its own item table through
 * GetApropriateTable, forwarding the base class's position, offset, VatRateItems, language and
 * payer flag. GetDocumentEetStatus is valid only when IsIEetDocument holds, so callers must check
 * that property first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Resources;
using ralsaLio.Utils.Calculations;
using Velsara.Common.Extensions;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Model;
using Velsara.Pdf.PDF;

namespace ralsaLio.Export
{
    public class SaleVoucherPdf : KasaPdfInvoice<Document, DocumentItem>
    {
        public SaleVoucherPdf(Document document, PdfAdditionalData pdfAdditionalData, Dictionary<string, object> context) : base(document, pdfAdditionalData, context)
        {
        }

        public override string CisloObjednavky => string.Empty;

        public override string DenObjednavky => string.Empty;

        /// <summary>
        /// A mode of 1 selects the Zjednoduseny text and any other non-null mode the Bezny text; a
        /// null mode leaves the field empty.
        /// </summary>
        public override string RezimEET
        {
            get
            {
                var result = string.Empty;
                if (Document.EetSaleMode != null)
                {
                    result = Document.EetSaleMode == 1 ? Strings.EetRezimZjednoduseny : Strings.EetRezimBezny;
                }

                return result;
            }
        }

        /// <summary>
        /// Empty when no sale date is stored; otherwise day, month, year and time to the second,
        /// such as 05.03.2021 14:07:09.
        /// </summary>
        public override string DatumTrzby
        {
            get
            {
                var result = string.Empty;
                if (Document.EetSaleDate != null)
                {
                    result = Document.EetSaleDate.Value.ToString("dd.MM.yyyy HH:mm:ss");
                }

                return result;
            }
        }

        /// <summary>
        /// EetBusinessPremisesId is converted with ToString, and null falls back to an empty
        /// string.
        /// </summary>
        public override string Provozovna => Document.EetBusinessPremisesId?.ToString() ?? string.Empty;

        public override string Pokladna => Document.EetCashRegisterId ?? string.Empty;

        public override string FIK => Document.EetFiscalIdentificationCode ?? string.Empty;

        public override string BKP => Document.EetTaxPayerSecurityCode ?? string.Empty;

        /// <summary>
        /// Breaks the signature code into printable lines: the first three hold 100 characters each
        /// and the fourth holds everything from index 300 on, so a 344-character code prints as
        /// 100, 100, 100 and 44 characters.
        /// </summary>
        public override string PKP
        {
            get
            {
                var result = new StringBuilder();
                var text = Document.EetTaxPayerSignatureCode ?? string.Empty;
                // A missing code was turned into an empty string above, so both cases print
                // nothing.
                if (text != string.Empty)
                {
                    result.AppendLine(text.Substring(0, 100));
                    result.AppendLine(text.Substring(100, 100));
                    result.AppendLine(text.Substring(200, 100));
                    result.AppendLine(text.Substring(300));
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// True when EetStatus is none of Waiting, DoNotSend or DoNotEnter; both
        /// GetDocumentEetStatus and the base class read it.
        /// </summary>
        protected override bool IsIEetDocument => Document.EetStatus.NotIn(ralsaLio.Eet.DocumentEetStatusEnum.Waiting, ralsaLio.Eet.DocumentEetStatusEnum.DoNotSend, ralsaLio.Eet.DocumentEetStatusEnum.DoNotEnter);

        /// <summary>
        /// Factory the base class calls for each item table, given the table's vertical position,
        /// item offset and whether it is the first table.
        /// </summary>
        protected override PdfInvoiceItemTable GetApropriateTable(float relativePositionY, int offset, bool firstTable)
        {
            return new SaleVoucherPdfItemTable(relativePositionY, this, Document, offset, firstTable, VatRateItems, IsNonVatPayer, Language);
        }

        /// <summary>
        /// The cast carries the numeric value of the ralsaLio.Eet status into the PDF library's
        /// enum, so the two enums must agree value by value.
        /// </summary>
        protected override DocumentEetStatusEnum GetDocumentEetStatus()
        {
            if (IsIEetDocument)
            {
                return (DocumentEetStatusEnum)Document.EetStatus;
            }

            // Reached for Waiting, DoNotSend and DoNotEnter vouchers, which have no status to
            // print.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Adds nothing of its own; it binds the generic payer item table to sale voucher types.
    /// </summary>
    public class SaleVoucherPdfItemTable : KasaPdfInvoiceItemTable<Document, DocumentItem>
    {
        public SaleVoucherPdfItemTable(float relativePositionY, PdfInvoice document, Document doc, int offset, bool firstTable, List<VatRateItem> vatRateItems, bool isNonVatPayer, LanguageTypeEnum language) : base(relativePositionY, document, doc, offset, firstTable, vatRateItems, isNonVatPayer, language)
        {
        }
    }

    /// <summary>
    /// Adds nothing of its own; it binds the generic non-payer item table to sale voucher types,
    /// whose constructor takes language before the payer flag.
    /// </summary>
    public class SaleVoucherPdfItemTableNonPayer : KasaPdfInvoiceItemTableNeplatce<Document, DocumentItem>
    {
        public SaleVoucherPdfItemTableNonPayer(float relativePositionY, PdfInvoice document, Document invoice, int offset, bool firstTable, List<VatRateItem> vatRateItems, LanguageTypeEnum language, bool isNonVatPayer) : base(relativePositionY, document, invoice, offset, firstTable, vatRateItems, language, isNonVatPayer)
        {
        }
    }

    /// <summary>
    /// Non-payer counterpart of SaleVoucherPdf with the same header logic, differing only in its
    /// base class and in the item table it creates.
    /// </summary>
    public class SaleVoucherPdfNonPayer : KasaPdfInvoiceNeplatce<Document, DocumentItem>
    {
        public SaleVoucherPdfNonPayer(Document document, PdfAdditionalData pdfAdditionalData, Dictionary<string, object> context) : base(document, pdfAdditionalData, context)
        {
        }

        public override string CisloObjednavky => string.Empty;

        public override string DenObjednavky => string.Empty;

        /// <summary>
        /// Same mapping as the payer version: 1 gives Zjednoduseny, any other non-null mode gives
        /// Bezny, null gives empty.
        /// </summary>
        public override string RezimEET
        {
            get
            {
                var result = string.Empty;
                if (Document.EetSaleMode != null)
                {
                    result = Document.EetSaleMode == 1 ? Strings.EetRezimZjednoduseny : Strings.EetRezimBezny;
                }

                return result;
            }
        }

        public override string DatumTrzby
        {
            get
            {
                var result = string.Empty;
                if (Document.EetSaleDate != null)
                {
                    result = Document.EetSaleDate.Value.ToString("dd.MM.yyyy HH:mm:ss");
                }

                return result;
            }
        }

        public override string Provozovna => Document.EetBusinessPremisesId?.ToString() ?? string.Empty;

        public override string Pokladna => Document.EetCashRegisterId ?? string.Empty;

        public override string FIK => Document.EetFiscalIdentificationCode ?? string.Empty;

        public override string BKP => Document.EetTaxPayerSecurityCode ?? string.Empty;

        /// <summary>
        /// Same 100, 100, 100 and remainder split as the payer version.
        /// </summary>
        public override string PKP
        {
            get
            {
                var result = new StringBuilder();
                var text = Document.EetTaxPayerSignatureCode ?? string.Empty;
                if (text != string.Empty)
                {
                    result.AppendLine(text.Substring(0, 100));
                    result.AppendLine(text.Substring(100, 100));
                    result.AppendLine(text.Substring(200, 100));
                    result.AppendLine(text.Substring(300));
                }

                return result.ToString();
            }
        }

        protected override bool IsIEetDocument => Document.EetStatus.NotIn(ralsaLio.Eet.DocumentEetStatusEnum.Waiting, ralsaLio.Eet.DocumentEetStatusEnum.DoNotSend, ralsaLio.Eet.DocumentEetStatusEnum.DoNotEnter);

        /// <summary>
        /// Builds the non-payer table, passing Language before IsNonVatPayer as its constructor
        /// expects.
        /// </summary>
        protected override PdfInvoiceItemTable GetApropriateTable(float relativePositionY, int offset, bool firstTable)
        {
            return new SaleVoucherPdfItemTableNonPayer(relativePositionY, this, Document, offset, firstTable, VatRateItems, Language, IsNonVatPayer);
        }

        /// <summary>
        /// Like the payer version, callers must check IsIEetDocument first or get
        /// NotSupportedException.
        /// </summary>
        protected override DocumentEetStatusEnum GetDocumentEetStatus()
        {
            if (IsIEetDocument)
            {
                return (DocumentEetStatusEnum)Document.EetStatus;
            }

            throw new NotSupportedException();
        }
    }
}
