using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ralsaLio.Models.Documents;
using ralsaLio.Utils;
using Velsara.Common.Constants.Enums;
using Velsara.Common.Interfaces;
using Velsara.Pdf.Model;
using Velsara.Pdf.PDF;
using Velsara.Print.Managers;
using Velsara.Print.Printers;

namespace ralsaLio.Models.PrintContainers.Documents
{
    /// <summary>
    /// A stored document made printable: the subclass builds the receipt data and the A4 PDF,
    /// this class supplies the preview and PDF receipt text, the file name and the e-mails.
    /// The payment method printed on the PDF is the one given, or is loaded on first use.
    /// </summary>
    public abstract class DocumentPrintContainerBase<TDocument, TDocumentItem> : IPrintable
        where TDocument : DocumentBase<TDocumentItem>
        where TDocumentItem : DocumentItemBase, new()
    {
        private PaymentMethod pdfPaymentMethod;
        private bool isPdfPaymentMethodLoaded;

        protected TDocument Document { get; }

        public CultureInfo CultureInfo { get; }

        /// <summary>
        /// Prints in Czech with the given payment method on the PDF.
        /// </summary>
        protected DocumentPrintContainerBase(TDocument document, PaymentMethod pdfPaymentMethod)
            : this(document, CultureInfoHelper.CzechCultureInfo)
        {
            this.pdfPaymentMethod = pdfPaymentMethod;
            isPdfPaymentMethodLoaded = true;
        }

        protected DocumentPrintContainerBase(TDocument document, CultureInfo cultureInfo)
        {
            Document = document;
            CultureInfo = cultureInfo;
        }

        public string AppCenterSetName => Document.DocumentType.ToString();

        public abstract IEnumerable<byte> GetParagonForParagonPrinter(Printer printer);

        public string GetParagonForPdf()
        {
            return GetParagonData(PrinterHelper.GetPdfPrinter());
        }

        public string GetParagonForPreview()
        {
            return GetParagonData(PrinterHelper.GetPreviewPrinter());
        }

        public abstract PdfSet GetA4Pdf(Dictionary<string, object> context);

        public string GetPdfFileName()
        {
            return Document.DocumentNumber + PdfHelper.PdfExt;
        }

        /// <summary>
        /// Both e-mails go to the document's partner, with the file name without extension as the
        /// subject.
        /// </summary>
        public EmailContainer GetSharePdfEmailContainer(string path)
        {
            return new EmailContainer
            {
                To = Document.Email,
                Subject = Path.GetFileNameWithoutExtension(path),
                Body = string.Empty
            };
        }

        public EmailContainer GetSendPdfEmailContainer(string path)
        {
            return new EmailContainer
            {
                To = Document.Email,
                Cc = string.Empty,
                Subject = Path.GetFileNameWithoutExtension(path),
                Body = string.Empty
            };
        }

        /// <summary>
        /// The receipt text for the given printer.
        /// </summary>
        protected abstract string GetParagonData(BasePrinter printer);

        protected abstract PaymentMethod LoadPdfPaymentMethod();

        /// <summary>
        /// Printing culture and payment method of the PDF; a missing payment method leaves the
        /// payment fields empty.
        /// </summary>
        protected PdfAdditionalData GetPdfAdditionalData()
        {
            if (!isPdfPaymentMethodLoaded)
            {
                pdfPaymentMethod = LoadPdfPaymentMethod();
                isPdfPaymentMethodLoaded = true;
            }

            return new PdfAdditionalData
            {
                PdfPrintingCultureInfo = CultureInfo,
                PaymentTypeCode = pdfPaymentMethod?.PaymentType.ToString(),
                PaymentTypeName = pdfPaymentMethod?.Name
            };
        }

        protected string GetPrintableDataForPreview<TPrintManager, TDataContainer>(TDataContainer dataContainer, BasePrinter printer)
            where TPrintManager : BasePrintManager<TDataContainer>, new()
            where TDataContainer : IPrintDataContainer
        {
            var printManager = new TPrintManager { Printer = printer };
            printManager.Init(CultureInfo, AlredorApplicationLocaleEnum.Czech);
            return RalsaLioPrintHelper.PrintableDataToString(printManager.GetPrintableData(dataContainer));
        }
    }
}
