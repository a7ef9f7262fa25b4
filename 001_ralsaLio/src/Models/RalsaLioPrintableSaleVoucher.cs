/*
 * Builds the printable form of a sale voucher from a stored Document and Settings on top of the
 * shared printable-document base. The constructor adds the tax date, one payment line per document
 * payment, accepted amounts from the first payment, and EET fiscal data. Payment method names and
 * the method chosen for print come from PaymentMethodService, which is resolved through
 * ContainerProvider.
 */
using ralsaLio.Constants;
using ralsaLio.Eet;
using ralsaLio.Models.Extensions;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Services;
using Velsara.Common.Extensions;
using Velsara.Print.DataTypes;
using Velsara.Print.Models;
using Velsara.Print.Models.Documents;
using System.Collections.Generic;
using System.Linq;

namespace ralsaLio.Models
{
    public class RalsaLioPrintableSaleVoucher : RalsaLioPrintableDocumentBase<Document, DocumentItem, PrintableSaleVoucher>
    {
        public RalsaLioPrintableSaleVoucher(Document document, Settings settings) : base(document, settings)
        {
            PrintableDocument.DateTax = document.Date.DateTime;

            PrintableDocument.PaymentTypePrintInfos = GetPaymentTypePrintInfos(document);

            // Only the first payment supplies AcceptedAmount and AcceptedAmountInCzk. With no
            // payments, both are left as the base set them.
            var documentPayment = document.Payments.FirstOrDefault();
            if (documentPayment != null)
            {
                PrintableDocument.AcceptedAmount = documentPayment.AcceptedAmount;
                PrintableDocument.AcceptedAmountInCzk = documentPayment.AcceptedAmountInCzk;
            }

            PrintableDocument.EetData = GetPrintableEetData(document, settings);
        }

        private List<PaymentTypePrintInfo> GetPaymentTypePrintInfos(IDocumentWithMultiplePayments document)
        {
            // With no payments the result is null rather than an empty list, and
            // PaymentMethodService is never resolved.
            if (!document.Payments.Any())
            {
                return null;
            }

            // Loads every method once, deleted ones included, so a payment whose method was later
            // deleted still finds its name. Each payment is then matched in memory.
            var paymentMethods = ContainerProvider.Resolve<PaymentMethodService>().GetAll(DeletedRecord.With, false).ToList();
            var paymentTypePrintInfos = new List<PaymentTypePrintInfo>();

            foreach (var documentPayment in document.Payments)
            {
                // When no method matches, Name falls back to an empty string, but the line is
                // still added with the payment's own amounts and rate.
                var paymentMethod = paymentMethods.FirstOrDefaultByPaymentIdentifier(documentPayment);

                paymentTypePrintInfos.Add(new PaymentTypePrintInfo
                {
                    Code = documentPayment.PaymentType.ToString(),
                    Name = paymentMethod?.Name ?? string.Empty,
                    ReceivedAmount = documentPayment.AcceptedAmount,
                    ReceivedAmountInHomeCurrency = documentPayment.AcceptedAmountInCzk,
                    ExchangeRate = documentPayment.ExchangeRate,
                    ExchangeRateQuantity = (int?)documentPayment.ExchangeRateAmount
                });
            }

            return paymentTypePrintInfos;
        }

        private PrintableEetData GetPrintableEetData(IEetDocument document, Settings settings)
        {
            // EET data is attached only when the status is none of DoNotSend, Waiting or
            // DoNotEnter. In those three cases null is returned and no EET block is printed.
            if (document.EetStatus.NotIn(DocumentEetStatusEnum.DoNotSend, DocumentEetStatusEnum.Waiting, DocumentEetStatusEnum.DoNotEnter))
            {
				 return new PrintableEetData
                {
                    BusinessPremisesId = settings.EetBusinessPremisesId,
                    CashRegisterId = settings.EetCashRegisterId,
                    IsSimplifiedSaleMode = settings.EetSaleMode == 1,
					TaxPayerSignatureCode = document.EetTaxPayerSignatureCode,
                    FiscalIdentificationCode = document.EetFiscalIdentificationCode,
                    TaxPayerSecurityCode = document.EetTaxPayerSecurityCode,
                    SendingDate = document.EetSendingDate,
                    SaleDate = document.EetSaleDate?.DateTime
                };
            }

            return null;
        }

        protected override PaymentMethod GetPaymentMethodForPrint(Document document)
        {
			// Uses only the first payment, looked up by its identifier through the service. A
			// document without payments yields null.
			var firstDocumentPayment = document.Payments.FirstOrDefault();
			return firstDocumentPayment != null ? ContainerProvider.Resolve<PaymentMethodService>().GetByPaymentIdentifier(firstDocumentPayment) : null;
        }
    }
}
