/*
 * Produces an issue slip's printed output in one of two layouts, the standard slip or the bill of
 * delivery, fixed when the container is made. The receipt bytes, the receipt text for preview and
 * PDF, and the A4 PDF each switch on that layout and build the matching printable data and print
 * manager. Receipt paths read the company settings from the cache on every call. The PDF path gets
 * its payment method through the base class, which calls LoadPdfPaymentMethod on first use only.
 */
using System.Collections.Generic;
using System.Globalization;
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Export;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils;
using Velsara.Pdf.PDF;
using Velsara.Print.Managers;
using Velsara.Print.Models.Documents;
using Velsara.Print.Printers;

namespace ralsaLio.Models.PrintContainers.Documents
{
    /// <summary>
    /// Print container for an issue slip, printed either as the slip or as a bill of delivery.
    /// </summary>
    public class IssueSlipPrintContainer : DocumentPrintContainerBase<IssueSlip, IssueSlipItem>
    {
        /// <summary>
        /// Chooses the layout for every output of this container; it cannot change afterwards.
        /// </summary>
        private readonly IssueSlipReportType issueSlipReportType;

        public IssueSlipPrintContainer(IssueSlip document, CultureInfo cultureInfo, IssueSlipReportType issueSlipReportType)
            : base(document, cultureInfo)
        {
            this.issueSlipReportType = issueSlipReportType;
        }

        public override IEnumerable<byte> GetParagonForParagonPrinter(Printer printer)
        {
            var settings = CompanyCacheProvider.Settings;
            switch (issueSlipReportType)
            {
                case IssueSlipReportType.Standard:
                    // The wrapper turns the document and company settings into the printable form
                    // that the matching print manager formats for this printer.
                    return RalsaLioPrintHelper.GetPrintableDataForParagon<IssueSlipPrintManager, PrintableIssueSlip>(new RalsaLioPrintableIssueSlip(Document, settings).PrintableDocument, printer, CultureInfo);
                case IssueSlipReportType.BillOfDelivery:
                    return RalsaLioPrintHelper.GetPrintableDataForParagon<IssueSlipBillOfDeliveryPrintManager, PrintableIssueSlipBillOfDelivery>(new RalsaLioPrintableIssueSlipBillOfDelivery(Document, settings).PrintableDocument, printer, CultureInfo);
                default:
                    // Any layout other than the two handled throws, so an unknown value never
                    // yields empty output.
                    throw new EnumValueNotImplementedException<IssueSlipReportType>(issueSlipReportType);
            }
        }

        public override PdfSet GetA4Pdf(Dictionary<string, object> context)
        {
            switch (issueSlipReportType)
            {
                case IssueSlipReportType.Standard:
                    // This constructor does not preset a payment method, so the first
                    // GetPdfAdditionalData call loads it and later calls reuse it.
                    return new IssueSlipPdf(Document, GetPdfAdditionalData(), context);
                case IssueSlipReportType.BillOfDelivery:
                    return new IssueSlipPdfBillOfDelivery(Document, GetPdfAdditionalData(), context);
                default:
                    throw new EnumValueNotImplementedException<IssueSlipReportType>(issueSlipReportType);
            }
        }

        protected override PaymentMethod LoadPdfPaymentMethod()
        {
            // A null result is allowed; the PDF then leaves its payment fields empty.
            return ContainerProvider.Resolve<PaymentMethodService>().GetByPaymentIdentifier(Document);
        }

        protected override string GetParagonData(BasePrinter printer)
        {
            var settings = CompanyCacheProvider.Settings;
            switch (issueSlipReportType)
            {
                case IssueSlipReportType.Standard:
                    // Builds the same data as the receipt printer path, but renders it as text in
                    // this container's culture for the preview and PDF printers.
                    return GetPrintableDataForPreview<IssueSlipPrintManager, PrintableIssueSlip>(new RalsaLioPrintableIssueSlip(Document, settings).PrintableDocument, printer);
                case IssueSlipReportType.BillOfDelivery:
                    return GetPrintableDataForPreview<IssueSlipBillOfDeliveryPrintManager, PrintableIssueSlipBillOfDelivery>(new RalsaLioPrintableIssueSlipBillOfDelivery(Document, settings).PrintableDocument, printer);
                default:
                    throw new EnumValueNotImplementedException<IssueSlipReportType>(issueSlipReportType);
            }
        }
    }
}
