using ralsaLio.Constants;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Extensions;
using ralsaLio.Utils.Calculations;
using ralsaLio.Utils.Extensions;
using System;
using System.Collections.Generic;

namespace ralsaLio.Models.Helpers
{
    public static class DocumentPaymentHelper
    {
        /// <summary>
        /// Delegates to the Guid overload with the document's Id.
        /// </summary>
        public static DocumentPayment GetNewDocumentPayment(Document document)
        {
            return GetNewDocumentPayment(document.Id);
        }

        public static DocumentPayment GetNewDocumentPayment(Guid documentId)
        {
            // Only Id and DocumentId are set; the method, amounts and rates stay at their
            // defaults.
            return new DocumentPayment()
            {
                Id = Guid.NewGuid(),
                DocumentId = documentId
            };
        }

        /// <summary>
        /// Copies the method identifiers, type, accepted amount and note under a new Id;
        /// AcceptedAmountInCzk and the exchange and ticket fields are not carried over.
        /// </summary>
        public static DelayedDocumentPayment ToDelayedDocumentPayment(this DocumentPayment documentPayment, DelayedDocument delayedDocument)
        {
            return new DelayedDocumentPayment()
            {
                Id = Guid.NewGuid(),
                DelayedDocumentId = delayedDocument.Id,
                PaymentMethodId = documentPayment.PaymentMethodId,
                PaymentMethodPhId = documentPayment.PaymentMethodPhId,
                PaymentType = documentPayment.PaymentType,
                AcceptedAmount = documentPayment.AcceptedAmount,
                Note = documentPayment.Note
            };
        }

        public static DocumentPayment ToDocumentPayment(this DelayedDocumentPayment delayedDocumentPayment, Document document, List<PaymentMethod> paymentMethods)
        {
            // The method is matched by payment identifier; without a match no payment is built and
            // null is returned, so callers must handle null.
            PaymentMethod paymentMethod = paymentMethods.FirstOrDefaultByPaymentIdentifier(delayedDocumentPayment);

            if (paymentMethod == null)
            {
                return null;
            }

            // Rates come from the current payment method, not from the delayed payment; a missing
            // Rate becomes 1.
            DocumentPayment documentPayment = new DocumentPayment()
            {
                Id = Guid.NewGuid(),
                DocumentId = document.Id,
                PaymentMethodId = paymentMethod.Id,
                PaymentMethodPhId = paymentMethod.PhId,
                PaymentType = delayedDocumentPayment.PaymentType,
                AcceptedAmount = delayedDocumentPayment.AcceptedAmount,
                Note = delayedDocumentPayment.Note,

                ExchangeRate = paymentMethod.Rate ?? 1,
                ExchangeRateAmount = paymentMethod.Amount,
                TicketValue = paymentMethod.TicketValue
            };

            // Runs last, after the rates are copied, because the CZK amount is derived from them.
            CalculateAcceptedAmountInCzk(documentPayment);

            return documentPayment;
        }

        /// <summary>
        /// Computes AcceptedAmountInCzk from AcceptedAmount according to PaymentType, and writes it
        /// only if every step succeeded.
        /// </summary>
        public static void CalculateAcceptedAmountInCzk(this DocumentPayment documentPayment)
        {
            decimal acceptedAmount = 0;
            // The flag starts true and any failed step clears it; only while it stays true is the
            // result stored, otherwise AcceptedAmountInCzk keeps its previous value and nothing is
            // thrown.
            bool throwException = true;

            if (documentPayment.PaymentType == PaymentType.foreignCurrency)
            {
                try
                {
                    // A missing ExchangeRateAmount is treated as 1; any exception from the
                    // calculation is swallowed and leaves the amount unwritten.
                    acceptedAmount = CalculationHelper.CalculateAmountFromForeignCurrency(
                        documentPayment.AcceptedAmount,
                        documentPayment.ExchangeRate,
                        documentPayment.ExchangeRateAmount ?? 1);
                }
                catch (Exception)
                {
                    throwException = false;
                }
            }
            else if (documentPayment.PaymentType == PaymentType.ticket)
            {
                try
                {
                    // Units times ticket value: 3 tickets of 100 give 300; a missing TicketValue
                    // counts as 1, and an overflow is caught.
                    acceptedAmount = documentPayment.AcceptedAmount * (documentPayment.TicketValue ?? 1);
                }
                catch (Exception)
                {
                    throwException = false;
                }
            }
            else
            {
                // Other payment types are already in CZK, so the amount is copied.
                acceptedAmount = documentPayment.AcceptedAmount;
            }

            // A result outside the range TestRangeMoney accepts is discarded as well.
            if (!ralsaLio.Utils.Extensions.Extensions.TestRangeMoney(acceptedAmount))
            {
                throwException = false;
            }

            if (throwException)
            {
                documentPayment.AcceptedAmountInCzk = acceptedAmount;
            }
        }

        /// <summary>
        /// The reverse of CalculateAcceptedAmountInCzk: it derives AcceptedAmount from
        /// AcceptedAmountInCzk with the same flag and range rules.
        /// </summary>
        public static void CalculateAcceptedAmount(this DocumentPayment documentPayment)
        {
            decimal acceptedAmount = 0;
            bool throwException = true;

            if (documentPayment.PaymentType == PaymentType.foreignCurrency)
            {
                try
                {
                    acceptedAmount = CalculationHelper.CalculateAmountInForeignCurrency(
                        documentPayment.AcceptedAmountInCzk,
                        documentPayment.ExchangeRate,
                        documentPayment.ExchangeRateAmount ?? 1);
                }
                catch (Exception)
                {
                    throwException = false;
                }
            }
            else if (documentPayment.PaymentType == PaymentType.ticket)
            {
                try
                {
                    // 300 CZK with a ticket value of 100 gives 3; a TicketValue of 0 throws
                    // DivideByZeroException, which is caught and leaves AcceptedAmount unchanged.
                    acceptedAmount = documentPayment.AcceptedAmountInCzk / (documentPayment.TicketValue ?? 1);
                }
                catch (Exception)
                {
                    throwException = false;
                }
            }
            else
            {
                // Other payment types copy the CZK amount unchanged.
                acceptedAmount = documentPayment.AcceptedAmountInCzk;
            }

            if (!ralsaLio.Utils.Extensions.Extensions.TestRangeMoney(acceptedAmount))
            {
                throwException = false;
            }

            if (throwException)
            {
                documentPayment.AcceptedAmount = acceptedAmount;
            }
        }
    }
}
