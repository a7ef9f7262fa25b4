/*
 * Turns a sale voucher document into printer output: raw receipt bytes for a paragon printer, a
 * receipt preview string, and an A4 PDF. Both receipt paths build the same printable voucher from
 * the document and company settings. They then choose a print manager by document type (sale
 * voucher, deposit or withdrawal) and throw for any other type. The PDF path picks a VAT or
 * non-VAT layout from the active company's payer type. It attaches payment lines built by matching
 * document payments against payment methods fetched with DeletedRecord.Without.
 */
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Services;
using ralsaLio.Utils;
using Velsara.Common.Extensions;
using Velsara.Pdf.Model;
using Velsara.Pdf.PDF;
using Velsara.Print.Managers;
using Velsara.Print.Printers;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ralsaLio.Models.PrintContainers.Documents
{
    public class SaleVoucherPrintContainer : DocumentPrintContainerBase<ralsaLio.Models.Documents.SaleVoucher.Document, ralsaLio.Models.Documents.SaleVoucher.DocumentItem>
    {
        public SaleVoucherPrintContainer(ralsaLio.Models.Documents.SaleVoucher.Document document, PaymentMethod pdfPaymentMethod) 
            : base(document, pdfPaymentMethod)
        {
        }

        public SaleVoucherPrintContainer(ralsaLio.Models.Documents.SaleVoucher.Document document, CultureInfo cultureInfo)
            : base(document, cultureInfo)
        {
        }

        /// <summary>
        /// Produces bytes for a physical paragon printer through RalsaLioPrintHelper, using the
        /// base's CultureInfo. The generic arguments select the receipt layout.
        /// </summary>
        public override IEnumerable<byte> GetParagonForParagonPrinter(Printer printer)
        {
            var printable = new RalsaLioPrintableSaleVoucher(Document, CompanyCacheProvider.Settings).PrintableDocument;
            // Each supported type maps to its own print manager. Any other
            // NumericalSeriesDocumentType value falls to default and throws until a case is added
            // here.
            switch (Document.DocumentType)
            {
                case NumericalSeriesDocumentType.SaleVoucher:
                    return RalsaLioPrintHelper.GetPrintableDataForParagon<SaleVoucherSaleVoucherPrintManager<Velsara.Print.Models.Documents.PrintableSaleVoucher>, Velsara.Print.Models.Documents.PrintableSaleVoucher>(printable, printer, CultureInfo);
                case NumericalSeriesDocumentType.Deposit:
                    return RalsaLioPrintHelper.GetPrintableDataForParagon<SaleVoucherDepositPrintManager<Velsara.Print.Models.Documents.PrintableSaleVoucher>, Velsara.Print.Models.Documents.PrintableSaleVoucher>(printable, printer, CultureInfo);
                case NumericalSeriesDocumentType.Withdrawal:
                    return RalsaLioPrintHelper.GetPrintableDataForParagon<SaleVoucherWithdrawalPrintManager<Velsara.Print.Models.Documents.PrintableSaleVoucher>, Velsara.Print.Models.Documents.PrintableSaleVoucher>(printable, printer, CultureInfo);
                default:
                    throw new EnumValueNotImplementedException<NumericalSeriesDocumentType>(Document.DocumentType);
            }
        }

        public override PdfSet GetA4Pdf(Dictionary<string, object> context)
        {
            var company = CompanyCacheProvider.ActiveCompany;
            bool canPrintWithVat;
            // VAT payers always get the VAT layout. Non-VAT payers get it only when at least one
            // item has a nonzero rate, e.g. items at 0 and 21 give true and all-zero items give
            // false. Any other payer type gets the non-VAT layout.
            switch (company.PayerType)
            {
                case PayerType.VatPayer:
                    canPrintWithVat = true;
                    break;
                case PayerType.NonVatPayer:
                    canPrintWithVat = Document.Items.Any(i => i.VatRate != 0);
                    break;
                default:
                    canPrintWithVat = false;
                    break;
            }
            // Payment lines are set after the base builds the additional data. They can be null
            // when the document has no payments list or no payment methods are found.
            var pdfAdditionalData = GetPdfAdditionalData();
            pdfAdditionalData.SaleVoucherPaymentTypes = GetSaleVoucherPaymentTypePdfInfos(Document);
            if (canPrintWithVat)
            {
                return new ralsaLio.Export.SaleVoucherPdf(Document, pdfAdditionalData, context);
            }
            return new ralsaLio.Export.SaleVoucherPdfNonPayer(Document, pdfAdditionalData, context);
        }

        /// <summary>
        /// Uses only the first payment, resolving its method through the container. With no
        /// payments it returns null.
        /// </summary>
        protected override PaymentMethod LoadPdfPaymentMethod()
        {
            var payment = Document.Payments.FirstOrDefault();
            if (payment != null)
            {
                var paymentMethodService = ContainerProvider.Resolve<PaymentMethodService>();
                return paymentMethodService.GetByPaymentIdentifier(payment);
            }
            return null;
        }

        /// <summary>
        /// Returns null, not an empty list, when Payments is null or no methods are found. Payments
        /// whose method id is missing from the list are skipped, so the result can be shorter than
        /// Payments.
        /// </summary>
        private List<SaleVoucherPaymentTypePdfInfo> GetSaleVoucherPaymentTypePdfInfos(ralsaLio.Models.Documents.SaleVoucher.Document document)
        {
            if (document.Payments == null)
            {
                return null;
            }
            var paymentMethodService = ContainerProvider.Resolve<PaymentMethodService>();
            // Materialized once with ToList, so the per-payment lookups below reuse one list.
            var paymentMethods = paymentMethodService.GetAll(DeletedRecord.Without).ToList();
            if (paymentMethods.IsNullOrEmpty())
            {
                return null;
            }
            List<SaleVoucherPaymentTypePdfInfo> infos = new List<SaleVoucherPaymentTypePdfInfo>();
            foreach (var documentPayment in document.Payments)
            {
                var paymentMethod = paymentMethods.FirstOrDefault(x => x.Id == documentPayment.PaymentMethodId);
                if (paymentMethod != null)
                {
                    infos.Add(new SaleVoucherPaymentTypePdfInfo()
                    {
                        Code = paymentMethod.PaymentType.ToString(),
                        Name = paymentMethod.Name,
                        ReceivedAmountInHomeCurrency = documentPayment.AcceptedAmountInCzk,
                        ReceivedAmount = documentPayment.AcceptedAmount,
                        ExchangeRate = documentPayment.ExchangeRate,
                        ExchangeRateQuantity = (int?)documentPayment.ExchangeRateAmount
                    });
                }
            }
            return infos;
        }

        /// <summary>
        /// Preview counterpart of GetParagonForParagonPrinter: it uses the same printable voucher
        /// and type switch but returns a string through GetPrintableDataForPreview for the given
        /// printer. Unknown types throw the same exception.
        /// </summary>
        protected override string GetParagonData(BasePrinter printer)
        {
            var settings = CompanyCacheProvider.Settings;
            var printable = new RalsaLioPrintableSaleVoucher(Document, settings).PrintableDocument;
            switch (Document.DocumentType)
            {
                case NumericalSeriesDocumentType.SaleVoucher:
                    return GetPrintableDataForPreview<SaleVoucherSaleVoucherPrintManager<Velsara.Print.Models.Documents.PrintableSaleVoucher>, Velsara.Print.Models.Documents.PrintableSaleVoucher>(printable, printer);
                case NumericalSeriesDocumentType.Deposit:
                    return GetPrintableDataForPreview<SaleVoucherDepositPrintManager<Velsara.Print.Models.Documents.PrintableSaleVoucher>, Velsara.Print.Models.Documents.PrintableSaleVoucher>(printable, printer);
                case NumericalSeriesDocumentType.Withdrawal:
                    return GetPrintableDataForPreview<SaleVoucherWithdrawalPrintManager<Velsara.Print.Models.Documents.PrintableSaleVoucher>, Velsara.Print.Models.Documents.PrintableSaleVoucher>(printable, printer);
                default:
                    throw new EnumValueNotImplementedException<NumericalSeriesDocumentType>(Document.DocumentType);
            }
        }
    }
}
