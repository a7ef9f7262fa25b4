/*
 * Renders an issue slip as a PDF by filling in the members that the KasaPdfInvoice base asks for.
 * The order number and order date come from the document, while RezimEET, DatumTrzby, Provozovna,
 * Pokladna, FIK, BKP and PKP all return empty strings. Item rows come from an
 * IssueSlipPdfItemTable that the base obtains through GetApropriateTable.
 */
using System;
using System.Collections.Generic;
using ralsaLio.Resources;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.Extensions;
using ralsaLio.Services;
using Xamarin.Forms;
using ralsaLio.Utils;
using ralsaLio.Constants;
using System.Linq;
using Velsara.Pdf.PDF;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Model;
using Xamarin.Essentials;

namespace ralsaLio.Export
{
    /// <summary>
    /// Generate PDF document from IssueSlip document model.
    /// </summary>
    /// <seealso cref="ralsaLio.Export.KasaPdfInvoice{IssueSlip, IssueSlipItem}" />
    public class IssueSlipPdf : KasaPdfInvoice<IssueSlip, IssueSlipItem>
    {
        #region Properties - Public

        public override string CisloObjednavky
        {
            get { return Document.NumberOrder; }
        }

        public override string DenObjednavky
        {
            // Yields null when DateOrder has no value; otherwise the date is formatted with the
            // current culture's short date pattern.
            get { return Document.DateOrder?.DateTime.ToShortDateString(); }
        }

        public override string RezimEET
        {
            get { return string.Empty; }
        }

        public override string DatumTrzby
        {
            get { return string.Empty; }
        }

        public override string Provozovna
        {
            get { return string.Empty; }
        }

        public override string Pokladna
        {
            get { return string.Empty; }
        }

        public override string FIK
        {
            get { return string.Empty; }
        }

        public override string BKP
        {
            get { return string.Empty; }
        }

        public override string PKP
        {
            get { return string.Empty; }
        }

        #endregion

        /// <summary>
        /// Paired with GetDocumentEetStatus, which always returns DoNotSend.
        /// </summary>
        protected override bool IsIEetDocument => false;

        public IssueSlipPdf(IssueSlip document, PdfAdditionalData pdfAdditionalData, Dictionary<string, object> context)
            : base(document, pdfAdditionalData, context)
        {
        }

        /// <summary>
        /// Each call builds a new table from the position, offset and first-table flag it is given,
        /// plus the VAT rate items, payer flag and language held by this instance.
        /// </summary>
        protected override PdfInvoiceItemTable GetApropriateTable(float relativePositionY, int offset, bool firstTable)
        {
            return new IssueSlipPdfItemTable(
                relativePositionY: relativePositionY, 
                document: this,
                doc: Document,
                offset: offset,
                firstTable: firstTable,
                vatRateItems: VatRateItems,
                isNonVatPayer: IsNonVatPayer,
                language: Language);
        }

        protected override DocumentEetStatusEnum GetDocumentEetStatus()
        {
            return DocumentEetStatusEnum.DoNotSend;
        }
    }
}
