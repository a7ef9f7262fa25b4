using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Models.Documents;
using ralsaLio.Utils.Calculations;
using Velsara.Pdf.Constants;
using Velsara.Pdf.Model;
using Velsara.Pdf.PDF;

namespace ralsaLio.Export
{
    /// <summary>
    /// Item table of a cash-box document with VAT columns: the document's items as printed rows,
    /// the rate percentages from the VAT rates and the sums for the document totals.
    /// </summary>
    public abstract class KasaPdfInvoiceItemTable<TInvoice, TItem> : PdfInvoiceItemTable
        where TInvoice : IDocument
    {
        private readonly TInvoice invoice;
        private readonly List<VatRateItem> vatRateItems;

        /// <summary>
        /// Parents whose children are printed on their own; filled while the rows are made, parents
        /// before their children.
        /// </summary>
        private readonly List<Guid> notPrintedChildItems = new List<Guid>();

        /// <param name="relativePositionY">Top of the table as a part of the page height.</param>
        /// <param name="document">The PDF drawn on.</param>
        /// <param name="doc">The document whose items are drawn.</param>
        /// <param name="offset">Index of the first item this table draws.</param>
        /// <param name="firstTable">True for the table on the first page.</param>
        /// <param name="vatRateItems">The VAT rates.</param>
        /// <param name="isNonVatPayer">True for a company that is not a VAT payer.</param>
        /// <param name="language">Print language.</param>
        protected KasaPdfInvoiceItemTable(float relativePositionY, PdfInvoice document, TInvoice doc, int offset, bool firstTable, List<VatRateItem> vatRateItems, bool isNonVatPayer, LanguageTypeEnum language)
            : this(relativePositionY, document, doc, offset, firstTable, vatRateItems, true)
        {
        }

        protected KasaPdfInvoiceItemTable(float relativePositionY, PdfInvoice document, TInvoice doc, int offset, bool firstTable, List<VatRateItem> vatRateItems, bool withVat)
            : base(relativePositionY, document, offset, firstTable, withVat)
        {
            invoice = doc;
            this.vatRateItems = vatRateItems;
            // The items before the offset were drawn on earlier pages; they are made again so that
            // their children here know which parents were not merged.
            for (var index = 0; index < offset; index++)
            {
                GetDocumentItem(index);
            }
        }

        protected override int ItemsCount => invoice.Items.Count();

        protected override PdfDocumentItem GetDocumentItem(int index)
        {
            return PdfInvoiceHelpers.GetDocumentItem(invoice, index, Document.IsStockItemChildPrintingAllowed, notPrintedChildItems);
        }

        protected override void AddToSumData(int index, PdfInvoiceSumData sumData)
        {
            PdfInvoiceHelpers.SetPdfInvoiceSumData(invoice, index, sumData);
        }

        protected override void SetSumDataFromRates(PdfInvoiceSumData sumData)
        {
            PdfInvoiceHelpers.SetPdfInvoiceSumDataFromRates(invoice, sumData);
        }

        protected override decimal GetVatPercentage(int vatRate)
        {
            return vatRateItems.FirstOrDefault(x => x.VatSort == vatRate)?.VatTariff ?? 0;
        }
    }
}
