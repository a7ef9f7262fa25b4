/*
 * Builds the XML for sale vouchers by filling the hooks of the shared document serializer, and
 * separately builds accounting requests for existing vouchers. The header gets the voucher type,
 * the cash box and a payment type taken from the first payment, and each item gets an EET item
 * type. After the items comes a payments block listing each usable payment with its card, ticket
 * or foreign currency details. After the summary comes an EET block with the state, plus the full
 * registration details for successful sales. With isForOlderPohoda set, the header payment type
 * falls back to cash and the payments block is left out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velsara.Common.Extensions;
using Velsara.Terminals.Enums;
using ralsaLio.Constants;
using ralsaLio.Constants.Xml;
using ralsaLio.Converters;
using ralsaLio.Eet;
using ralsaLio.Models;
using ralsaLio.Models.Documents.Extensions;
using ralsaLio.Models.Documents.SaleVoucher;

namespace ralsaLio.Xml.SerializationServices.Documents
{
    /// <inheritdoc />
    public partial class SaleVoucherXmlSerializationService : DocumentXmlSerializationServiceBase<Document, DocumentItem>, ISaleVoucherXmlSerializationService
    {
        // Properties
        #region Properties
        /// <inheritdoc />
        public override string FolderName => "PH";

        #endregion
        // PopulateXml
        #region PopulateXml

        /// <inheritdoc />
        protected override XElement GetPaymentMethodElement(Document document, bool isForOlderPohoda)
        {
            // Only the first payment decides the header type. The older format always returns an
            // element; the newer one returns null, so no header payment type is written, when
            // there is no payment or it lacks PaymentMethodPhId.
            if (isForOlderPohoda)
            {
                return GetOldPaymentMethodElement(document);
            }

            var payment = document.Payments.FirstOrDefault();

            if (payment != null)
            {
                if (payment.PaymentMethodPhId != null)
                {
                    return new XElement(SaleVoucherXmlName.ProPaymentType,
                        new XElement(CommonXmlName.TypId, payment.PaymentMethodPhId.Value));
                }
            }

            return null;
        }

        /// <inheritdoc />
        protected override IEnumerable<XElement> GetAdditionalHeaderElements(Document document)
        {
            // Both elements are added to every header; the cash box is referenced by the
            // EetCashRegisterId setting, not by any value on the document.
            return new List<XElement>
            {
                new XElement(SaleVoucherXmlName.ProProdejkaType, document.SaleVoucherType.ToPhString()),
                new XElement(SaleVoucherXmlName.ProCashBox,
                    new XElement(CommonXmlName.TypIds, Settings.EetCashRegisterId))
            };
        }

        /// <inheritdoc />
        protected override IEnumerable<XElement> GetElementsAfterItems(Document document, bool isForOlderPohoda)
        {
            // Older versions get no payments block; for newer ones the block may still be null
            // when no payment qualifies.
            if (isForOlderPohoda)
            {
                return null;
            }

            return GetDocumentPaymentsElement(document).ToEnumerable();
        }

        /// <inheritdoc />
        protected override IEnumerable<XElement> GetElementsAfterSummary(Document document)
        {
            // Every voucher gets an EET block, even when its state is notSend or notEnter.
            return GetEetElement(document).ToEnumerable();
        }

        /// <summary>
        /// Unlike the newer path, this never returns null: without a payment id it names the method
        /// by the fixed ids text and adds typ:paymentType cash explicitly.
        /// </summary>
        private static XElement GetOldPaymentMethodElement(Document document)
        {
            var paymentMethodElement = new XElement(SaleVoucherXmlName.ProPaymentType);

            var payment = document.Payments.FirstOrDefault();

            if (payment != null)
            {
                if (payment.PaymentMethodPhId != null)
                {
                    paymentMethodElement.Add(new XElement(CommonXmlName.TypId, payment.PaymentMethodPhId));

                    return paymentMethodElement;
                }
            }

            paymentMethodElement.Add(new XElement(CommonXmlName.TypIds, "Hotově"));
            paymentMethodElement.Add(new XElement(TypeXmlName.TypPaymentType, PaymentType.cash.ToString()));

            return paymentMethodElement;
        }

        /// <inheritdoc />
        protected override IEnumerable<XElement> GetAdditionalDocumentItemElements(DocumentItem item)
        {
            return GetEetItemTypeElement(item.EetItemType).ToEnumerable();
        }

        private XElement GetEetItemTypeElement(EetItemType eetItemType)
        {
            // The element is omitted only when EET is off in settings and the item type is NotSet;
            // when EET is on, even NotSet is converted and sent.
            if(!Settings.IsEetUsed && eetItemType == EetItemType.NotSet)
            {
                return null;
            }

            return new XElement(SaleVoucherXmlName.ProEetItem, PhEetItemConverter.ConvertBack(eetItemType));
        }

        private XElement GetDocumentPaymentsElement(Document document)
        {
            var paymentsItemsElements = new List<XElement>();

            foreach (var documentPayment in document.Payments)
            {
                var paymentItemElement = GetPaymentItemElement(documentPayment);
                if (paymentItemElement != null)
                {
                    paymentsItemsElements.Add(paymentItemElement);
                }
            }

            // Payments that GetPaymentItemElement rejects are skipped; if all are rejected or
            // there are none, the whole block is null, so no empty payments element is written.
            if (!paymentsItemsElements.Any())
            {
                return null;
            }

            return new XElement(SaleVoucherXmlName.ProProdejkaPayments, paymentsItemsElements);
        }

        private XElement GetPaymentItemElement(DocumentPayment documentPayment)
        {
            // A ticket payment without TicketValue and a foreign currency payment without
            // ExchangeRateAmount are dropped from the payments block entirely.
            if (documentPayment.PaymentType == PaymentType.ticket)
            {
                if (documentPayment.TicketValue == null)
                {
                    return null;
                }
            }

            if (documentPayment.PaymentType == PaymentType.foreignCurrency)
            {
                if (documentPayment.ExchangeRateAmount == null)
                {
                    return null;
                }
            }

            // XElement skips null children, so the advanced group and the note appear only when
            // present; a payment without PaymentMethodPhId is named by the fixed ids text.
            return new XElement(SaleVoucherXmlName.ProPaymentItem,
                new XElement(SaleVoucherXmlName.ProPaymentType,
                    documentPayment.PaymentMethodPhId == null
                        ? new XElement(CommonXmlName.TypIds, "Hotově")
                        : new XElement(CommonXmlName.TypId, documentPayment.PaymentMethodPhId.Value)),
                new XElement(SaleVoucherXmlName.ProReceived, documentPayment.AcceptedAmount),
                GetPaymentAdvancedElement(documentPayment),
                string.IsNullOrEmpty(documentPayment.Note) ? null : new XElement(DocumentXNameProvider.NsNote, documentPayment.Note));
        }

        private static XElement GetPaymentAdvancedElement(DocumentPayment documentPayment)
        {
            // Credit card, ticket and foreign currency payments get their own advanced group; any
            // other type, cash included, gets none.
            if (documentPayment.PaymentType == PaymentType.creditCard)
            {
                return GetPaymentTerminalGroupElement(documentPayment);
            }

            if (documentPayment.PaymentType == PaymentType.ticket)
            {
                return GetTicketGroupElement(documentPayment);
            }

            if (documentPayment.PaymentType == PaymentType.foreignCurrency)
            {
                return GetForeignCurrencyGroupElement(documentPayment);
            }

            return null;
        }

        /// <summary>
        /// A card payment that the terminal accepted carries its variable symbol and the short name
        /// of the bank account the terminal pays to; any other card payment gets no group.
        /// </summary>
        private static XElement GetPaymentTerminalGroupElement(DocumentPayment documentPayment)
        {
            if (documentPayment.PaymentTerminalStatus.NotIn(PaymentTerminalStatusEnum.Success, PaymentTerminalStatusEnum.SuccessByUser))
            {
                return null;
            }

            // Variable symbol and account are each left out when null or empty, so an accepted
            // card payment may carry only the terminal flag.
            return new XElement(SaleVoucherXmlName.ProPaymentAdvanced,
                new XElement(SaleVoucherXmlName.ProPaymentTerminal, true),
                string.IsNullOrEmpty(documentPayment.VariableSymbol) ? null : new XElement(SaleVoucherXmlName.ProSymVar, documentPayment.VariableSymbol),
                string.IsNullOrEmpty(documentPayment.BankAccountPhIds) ? null : new XElement(SaleVoucherXmlName.ProAccount, new XElement(CommonXmlName.TypIds, documentPayment.BankAccountPhIds)));
        }

        private static XElement GetTicketGroupElement(DocumentPayment documentPayment)
        {
            return new XElement(SaleVoucherXmlName.ProPaymentAdvanced,
                new XElement(SaleVoucherXmlName.ProValueFoodVoucher, documentPayment.TicketValue ?? 1.00M));
        }

        private static XElement GetForeignCurrencyGroupElement(DocumentPayment documentPayment)
        {
            return new XElement(SaleVoucherXmlName.ProPaymentAdvanced, new object[]
            {
                new XElement(SaleVoucherXmlName.ProRate, documentPayment.ExchangeRate),
                new XElement(SaleVoucherXmlName.ProAmount, (documentPayment.ExchangeRateAmount ?? 1).ToString("0.#"))
            });
        }

        private XElement GetEetElement(Document document)
        {
            // The state element is always present, but the detail element is added only for
            // Success and SuccessWithWarning, so SimplifiedMode reports externally without
            // details.
            var eetElement = new XElement(EetXmlName.ProEet,
                new XElement(EetXmlName.TypStateEet, GetEetState(document)));

            if (document.EetStatus.In(DocumentEetStatusEnum.Success, DocumentEetStatusEnum.SuccessWithWarning))
            {
                const string DateTimeFormat = "yyyy-MM-ddTHH:mm:sszzz";
                // Both dates must be set for these two statuses, since .Value throws on null; zzz
                // appends the UTC offset in hours and minutes.
                var eetSaleDate = document.EetSaleDate.Value.ToString(DateTimeFormat);
                var eetSendingDate = document.EetSendingDate.Value.ToString(DateTimeFormat);
                string eetReceivedDate = null;

                // The acceptance date is optional, and its element is omitted when the received
                // date is null.
                if (document.EetReceivedDate != null)
                {
                    eetReceivedDate = document.EetReceivedDate.Value.ToString(DateTimeFormat);
                }

                // Missing amounts are written as 0 and the travel service amount is always zero;
                // the mode is current only when EetSaleMode is 0, so null or any other value gives
                // simplified.
                var detailEetElement = new XElement(EetXmlName.TypDetailEet,
                    new XElement(EetXmlName.TypNumberOfDocument, document.DocumentNumber),
                    new XElement(EetXmlName.TypDateOfSale, eetSaleDate),
                    new XElement(CommonXmlName.TypPrice, document.EetTotalPrice ?? 0.0M),
                    new XElement(EetXmlName.TypPkp, document.EetTaxPayerSignatureCode),
                    new XElement(EetXmlName.TypBkp, document.EetTaxPayerSecurityCode),
                    new XElement(EetXmlName.TypEstablishment, document.EetBusinessPremisesId),
                    new XElement(EetXmlName.TypCashDevice, document.EetCashRegisterId),
                    new XElement(EetXmlName.TypMode,
                        (document.EetSaleMode != null) && (document.EetSaleMode == 0)
                            ? "current"
                            : "simplified"),
                    new XElement(EetXmlName.TypDateOfSend, eetSendingDate),
                    eetReceivedDate != null ? new XElement(EetXmlName.TypDateOfAcceptance, eetReceivedDate) : null,
                    new XElement(EetXmlName.TypTestMode, document.EetIsVerificationSendingMode),
                    new XElement(EetXmlName.TypVatIdOfPayer, ActiveCompany.TaxIdentificationNumber),
                    new XElement(EetXmlName.TypPriceExempt, document.EetExemptPrice ?? 0.0M),
                    new XElement(EetXmlName.TypPriceBasic, document.EetPriceHigh ?? 0.0M),
                    new XElement(EetXmlName.TypVatBasic, document.EetPriceHighVat ?? 0.0M),
                    new XElement(EetXmlName.TypPriceReduced, document.EetPriceLow ?? 0.0M),
                    new XElement(EetXmlName.TypVatReduced, document.EetPriceLowVat ?? 0.0M),
                    new XElement(EetXmlName.TypPriceSecondReduced, document.EetPriceThird ?? 0.0M),
                    new XElement(EetXmlName.TypVatSecondReduced, document.EetPriceThirdVat ?? 0.0M),
                    new XElement(EetXmlName.TypTravelService, decimal.Zero),
                    new XElement(EetXmlName.TypUsedGoodsBasic, document.EetUsedGoodsBasicVatRatePrice ?? 0.0M),
                    new XElement(EetXmlName.TypUsedGoodsFirstReduced,
                        document.EetUsedGoodsFirstReducedVatRatePrice ?? 0.0M),
                    new XElement(EetXmlName.TypUsedGoodsSecondReduced,
                        document.EetUsedGoodsSecondReducedVatRatePrice ?? 0.0M),
                    new XElement(EetXmlName.TypForApply,
                        document.EetIntendedSubsequentDrawingOrSettlementPaymentsPrice ?? 0.0M),
                    new XElement(EetXmlName.TypApply, document.EetSubsequentDrawingOrSettlementPaymentsPrice ?? 0.0M));

                // The FIC is added last in the detail element, and only when it is present.
                if (!string.IsNullOrEmpty(document.EetFiscalIdentificationCode))
                {
                    var ficElement = new XElement(EetXmlName.TypFic, document.EetFiscalIdentificationCode);
                    detailEetElement.Add(ficElement);
                }

                eetElement.Add(detailEetElement);
            }

            return eetElement;
        }

        private static string GetEetState(Document document)
        {
            // Success, SuccessWithWarning and SimplifiedMode all report externally; every status
            // not named here maps to forSending.
            switch (document.EetStatus)
            {
                case DocumentEetStatusEnum.DoNotSend:
                    return "notSend";
                case DocumentEetStatusEnum.Success:
                case DocumentEetStatusEnum.SuccessWithWarning:
                case DocumentEetStatusEnum.SimplifiedMode:
                    return "externally";
                case DocumentEetStatusEnum.DoNotEnter:
                    return "notEnter";
                default:
                    return "forSending";
            }
        }

        #endregion
        // Xml - accounting
        #region Xml - accounting

        /// <inheritdoc />
        public XDocument GetXmlAccounting(IEnumerable<Document> documents, int? packageNumber, bool accountDayByDay)
        {
            // The request header carries the active company's identification number and key.
            var xmlDocument = GetRequestXml(packageNumber, ActiveCompany.IdentificationNumber, ActiveCompany.Key,
                false);

            var i = 1;

            // Day by day, documents are grouped by calendar date with the time dropped and ordered
            // from the earliest day. Each day becomes one data pack item, with ids 1, 2, 3 written
            // as 001, 002, 003. Otherwise all documents go into a single item with id 001.
            if (accountDayByDay)
            {
                foreach (var grouping in
                    documents.GroupBy(item => item.Date.Date).OrderBy(item => item.Key))
                {
                    // If the request document has no root, nothing is added and the result carries
                    // no items.
                    xmlDocument.Root?.Add(CreateAccountingDataPackItem(grouping, i));
                    i++;
                }
            }
            else
            {
                xmlDocument.Root?.Add(CreateAccountingDataPackItem(documents, i));
            }

            return xmlDocument;
        }

        private static XElement CreateAccountingDataPackItem(IEnumerable<Document> documents, int dataPackItemId)
        {
            // Each item asks for accounting of sales vouchers filtered to the selected document
            // numbers, and both version attributes use XmlVersion.
            return new XElement(CommonXmlName.DatDataPackItem,
                new XAttribute("version", XmlVersion),
                new XAttribute("id", dataPackItemId.ToString("D3")),
                new XElement(AccountingXmlName.AsvAccountingSalesVouchers,
                    new XAttribute("version", XmlVersion),
                    new XElement(AccountingXmlName.AsvRecordFilter,
                        new XElement(FilterXmlName.FtrFilter,
                            new XElement(FilterXmlName.FtrSelectedNumbers, GetSelectedNumbers(documents))))));
        }

        private static List<XElement> GetSelectedNumbers(IEnumerable<Document> documents)
        {
            var result = new List<XElement>();

            // One number element is written per document in input order; duplicate numbers are not
            // merged.
            foreach (var document in documents)
            {
                result.Add(
                    new XElement(FilterXmlName.FtrNumber,
                        new XElement(TypeXmlName.TypNumberRequested, document.DocumentNumber)));
            }

            return result;
        }

        #endregion
    }
}
