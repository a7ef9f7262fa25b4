/*
 * Converts sale vouchers between the local Document model and SaleVoucherDto in both directions,
 * on top of the generic document factory base. Each override calls the base conversion first, then
 * copies the Eet fields, the sale voucher type and the payments; item overrides add only the Eet
 * item type. Outgoing payments are numbered from 1, and incoming ones are sorted by that number.
 * Bank account and payment method identifiers are translated through repositories resolved from
 * ContainerProvider. Payments and EetResponseDetails are added to the ignored property names, and
 * HandleIgnoredProperties then compares payments pair by pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Api.Models;
using ralsaLio.Api.Models.Documents.SaleVoucher;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;

namespace ralsaLio.Api.Factories.Documents
{
	public class MphSaleVoucherFactory : MphDocumentFactoryBase<Document, DocumentItem, SaleVoucherDto, SaleVoucherItemDto>
	{
		/// <summary>
		/// Starts from the dto the base builds, then adds the Eet values, the sale voucher type and
		/// one payment dto per document payment.
		/// </summary>
		public override SaleVoucherDto ConvertDocumentToDto(Document document)
		{
			var dto = base.ConvertDocumentToDto(document);

			dto.EetTaxPayerSignatureCode = document.EetTaxPayerSignatureCode;
			dto.EetTaxPayerSecurityCode = document.EetTaxPayerSecurityCode;
			dto.EetFiscalIdentificationCode = document.EetFiscalIdentificationCode;
			dto.EetBusinessPremisesId = document.EetBusinessPremisesId;
			dto.EetCashRegisterId = document.EetCashRegisterId;
			dto.EetIsVerificationSendingMode = document.EetIsVerificationSendingMode;
			dto.EetSaleMode = document.EetSaleMode;
			dto.EetSaleDate = document.EetSaleDate;
			dto.EetSendingDate = document.EetSendingDate;
			dto.EetReceivedDate = document.EetReceivedDate;
			dto.EetResponseDetailsData = document.EetResponseDetailsData;
			dto.EetStatus = document.EetStatus;
			dto.EetErrorCode = document.EetErrorCode;
			dto.EetRequestXml = document.EetRequestXml;
			dto.EetResponseXml = document.EetResponseXml;
			dto.EetCertificateThumbprint = document.EetCertificateThumbprint;

			// From here the local and dto names differ: High, Low and Third prices map to the
			// basic, first reduced and second reduced VAT rate tax base and VAT, EetExemptPrice
			// maps to the tax-free base, and EetTotalPrice maps to the sale total.
			dto.EetUsedGoodsSaleWithBasicVatRateTotalAmount = document.EetUsedGoodsBasicVatRatePrice;
			dto.EetUsedGoodsSaleWithFirstReducedVatRateTotalAmount = document.EetUsedGoodsFirstReducedVatRatePrice;
			dto.EetUsedGoodsSaleWithSecondReducedVatRateTotalAmount = document.EetUsedGoodsSecondReducedVatRatePrice;
			dto.EetIntendedSubsequentDrawingOrSettlementPaymentsTotalAmount = document.EetIntendedSubsequentDrawingOrSettlementPaymentsPrice;
			dto.EetSubsequentDrawingOrSettlementPaymentsTotalAmount = document.EetSubsequentDrawingOrSettlementPaymentsPrice;
			dto.EetTaxFreeTaxBaseTotalAmount = document.EetExemptPrice;
			dto.EetBasicVatRateTotalTaxBase = document.EetPriceHigh;
			dto.EetBasicVatRateTotalVat = document.EetPriceHighVat;
			dto.EetFirstReducedVatRateTotalTaxBase = document.EetPriceLow;
			dto.EetFirstReducedVatRateTotalVat = document.EetPriceLowVat;
			dto.EetSecondReducedVatRateTotalTaxBase = document.EetPriceThird;
			dto.EetSecondReducedVatRateTotalVat = document.EetPriceThirdVat;
			dto.EetSaleTotalAmount = document.EetTotalPrice;
			dto.SaleVoucherType = document.SaleVoucherType;

			// Order follows the enumeration of document.Payments and starts at 1, so three
			// payments get 1, 2 and 3; CreateDocumentFromDto sorts by this value when reading them
			// back.
			int paymentCounter = 1;
			foreach (DocumentPayment payment in document.Payments)
			{
				dto.SaleVoucherPayments.Add(ConvertPaymentTypeToDto(payment, paymentCounter));

				paymentCounter++;
			}

			return dto;
		}

		/// <summary>
		/// Copies amounts, rate, note and ticket value directly and looks up the bank account and
		/// payment type guids. The exchange rate amount is cast from decimal? to int?, which
		/// truncates, so 1.9 becomes 1, and a value outside the int range throws OverflowException.
		/// </summary>
		private DocumentPaymentDto ConvertPaymentTypeToDto(DocumentPayment payment, int paymentCounter)
		{
			return new DocumentPaymentDto
			{
				Guid = payment.Id,
				SaleVoucherGuid = payment.DocumentId,
				BankAccountGuid = GetBankAccountGuidByIds(payment.BankAccountPhIds),
				PaymentTerminalStatus = payment.PaymentTerminalStatus,
				ReceivedAmount = payment.AcceptedAmount,
				ReceivedAmountInHomeCurrency = payment.AcceptedAmountInCzk,
				PaymentTypeGuid = GetDocumentPaymentId(payment),
				VariableSymbol = payment.VariableSymbol,
				ExchangeRate = payment.ExchangeRate,
				ExchangeRateQuantity = (int?)payment.ExchangeRateAmount,
				Note = payment.Note,
				Order = paymentCounter,
				TicketValue = payment.TicketValue
			};
		}

		/// <summary>
		/// Adds only the Eet item type to the base item conversion.
		/// </summary>
		protected override SaleVoucherItemDto ConvertDocumentItemToDto(DocumentItem documentItem)
		{
			var dto = base.ConvertDocumentItemToDto(documentItem);

			dto.EetItemType = documentItem.EetItemType;

			return dto;
		}

		/// <summary>
		/// Finds the payment method by guid in PaymentMethods. With no guid or no match, the method
		/// id, Ph id and ticket value stay null and PaymentType falls back to
		/// Constants.PaymentType.cash.
		/// </summary>
		private DocumentPayment ConvertDocumentPaymentDtoToDocument(DocumentPaymentDto saleVoucherPayment)
		{
			PaymentMethod paymentMethod = null;
			if (saleVoucherPayment.PaymentTypeGuid != null)
				paymentMethod = PaymentMethods.FirstOrDefault(x => x.Id == saleVoucherPayment.PaymentTypeGuid.Value);

			// A null exchange rate becomes 0, while a null quantity stays null. TicketValue comes
			// from the matched payment method, not from the dto's own TicketValue.
			var documentPayment = new DocumentPayment
			{
				Id = saleVoucherPayment.Guid,
				DocumentId = saleVoucherPayment.SaleVoucherGuid,
				AcceptedAmount = saleVoucherPayment.ReceivedAmount,
				ExchangeRate = saleVoucherPayment.ExchangeRate ?? 0,
				ExchangeRateAmount = (decimal?)saleVoucherPayment.ExchangeRateQuantity,
				PaymentTerminalStatus = saleVoucherPayment.PaymentTerminalStatus,
				VariableSymbol = saleVoucherPayment.VariableSymbol,
				AcceptedAmountInCzk = saleVoucherPayment.ReceivedAmountInHomeCurrency,
				Note = saleVoucherPayment.Note,
				BankAccountPhIds = GetBankAccountPhIds(saleVoucherPayment.BankAccountGuid),
				PaymentMethodId = paymentMethod?.Id,
				PaymentMethodPhId = paymentMethod?.PhId,
				PaymentType = paymentMethod?.PaymentType ?? Constants.PaymentType.cash,
				TicketValue = paymentMethod?.TicketValue
			};

			return documentPayment;
		}

		/// <summary>
		/// Starts from the base document, then copies the Eet values, the sale voucher type and the
		/// payments from the dto.
		/// </summary>
		protected override Document CreateDocumentFromDto(Document originalDocument, SaleVoucherDto dto)
		{
			var document = base.CreateDocumentFromDto(originalDocument, dto);

			document.EetTaxPayerSignatureCode = dto.EetTaxPayerSignatureCode;
			document.EetTaxPayerSecurityCode = dto.EetTaxPayerSecurityCode;
			document.EetFiscalIdentificationCode = dto.EetFiscalIdentificationCode;
			document.EetBusinessPremisesId = dto.EetBusinessPremisesId;
			document.EetCashRegisterId = dto.EetCashRegisterId;
			document.EetIsVerificationSendingMode = dto.EetIsVerificationSendingMode;
			document.EetSaleMode = dto.EetSaleMode;
			document.EetSaleDate = dto.EetSaleDate;
			document.EetSendingDate = dto.EetSendingDate;
			document.EetReceivedDate = dto.EetReceivedDate;
			document.EetResponseDetailsData = dto.EetResponseDetailsData;
			document.EetStatus = dto.EetStatus;
			document.EetErrorCode = dto.EetErrorCode;
			document.EetRequestXml = dto.EetRequestXml;
			document.EetResponseXml = dto.EetResponseXml;
			document.EetCertificateThumbprint = dto.EetCertificateThumbprint;
			// The certificate alias is the one Eet value taken from originalDocument, so a null
			// original throws NullReferenceException here.
			document.EetCertificateAlias = originalDocument.EetCertificateAlias;

			document.EetUsedGoodsBasicVatRatePrice = dto.EetUsedGoodsSaleWithBasicVatRateTotalAmount;
			document.EetUsedGoodsFirstReducedVatRatePrice = dto.EetUsedGoodsSaleWithFirstReducedVatRateTotalAmount;
			document.EetUsedGoodsSecondReducedVatRatePrice = dto.EetUsedGoodsSaleWithSecondReducedVatRateTotalAmount;
			document.EetIntendedSubsequentDrawingOrSettlementPaymentsPrice = dto.EetIntendedSubsequentDrawingOrSettlementPaymentsTotalAmount;
			document.EetSubsequentDrawingOrSettlementPaymentsPrice = dto.EetSubsequentDrawingOrSettlementPaymentsTotalAmount;
			document.EetExemptPrice = dto.EetTaxFreeTaxBaseTotalAmount;
			document.EetPriceHigh = dto.EetBasicVatRateTotalTaxBase;
			document.EetPriceHighVat = dto.EetBasicVatRateTotalVat;
			document.EetPriceLow = dto.EetFirstReducedVatRateTotalTaxBase;
			document.EetPriceLowVat = dto.EetFirstReducedVatRateTotalVat;
			document.EetPriceThird = dto.EetSecondReducedVatRateTotalTaxBase;
			document.EetPriceThirdVat = dto.EetSecondReducedVatRateTotalVat;
			document.EetTotalPrice = dto.EetSaleTotalAmount;
			document.SaleVoucherType = dto.SaleVoucherType;

			// Payments are added in ascending Order; OrderBy is stable, so dtos that share an
			// Order keep their received sequence.
			foreach (DocumentPaymentDto payment in dto.SaleVoucherPayments.OrderBy(x => x.Order))
			{
				document.Payments.Add(ConvertDocumentPaymentDtoToDocument(payment));
			}

			return document;
		}

		/// <summary>
		/// Mirrors ConvertDocumentItemToDto: only the Eet item type is added to the base result.
		/// </summary>
		protected override DocumentItem ConvertDtoToDocumentItem(DocumentItem originalDocumentItem, SaleVoucherItemDto dto)
		{
			var documentItem = base.ConvertDtoToDocumentItem(originalDocumentItem, dto);

			documentItem.EetItemType = dto.EetItemType;

			return documentItem;
		}

		/// <summary>
		/// Each pair is compared with an empty ignore list. With 3 original payments and 2 new
		/// ones, indexes 0 and 1 are compared and the third original payment is not visited.
		/// </summary>
		protected override void HandleIgnoredProperties(Document originalDocument, Document document)
		{
			base.HandleIgnoredProperties(originalDocument, document);

			// Pairs are matched by index up to the smaller of the two payment counts.
			for (var i = 0; i < Math.Min(originalDocument.Payments.Count, document.Payments.Count); i++)
			{
				CompareWithOriginal(originalDocument.Payments[i], document.Payments[i], Enumerable.Empty<string>());
			}
		}

		/// <summary>
		/// Payments and EetResponseDetails join the base ignored names, and payments get their own
		/// pairwise handling in HandleIgnoredProperties.
		/// </summary>
		protected override List<string> GetIgnoredProperties()
		{
			var ignoredProperties = base.GetIgnoredProperties();
			ignoredProperties.Add(nameof(Document.Payments));
			ignoredProperties.Add(nameof(Document.EetResponseDetails));
			return ignoredProperties;
		}

		/// <summary>
		/// A null guid yields null without touching the repository. Otherwise a
		/// BankAccountRepository is resolved from the container on each call and asked for the Ph
		/// ids string.
		/// </summary>
		private static string GetBankAccountPhIds(Guid? bankAccountId)
		{
			if (bankAccountId == null)
				return null;

			return ContainerProvider.Resolve<BankAccountRepository>().GetBankAccountPhIds(bankAccountId.Value);
		}

		/// <summary>
		/// Uses the payment's own PaymentMethodId and looks up by PaymentMethodPhId only when that
		/// id is null.
		/// </summary>
		private Guid? GetDocumentPaymentId(DocumentPayment documentPayment)
		{
			return documentPayment.PaymentMethodId != null
					   ? documentPayment.PaymentMethodId.Value
					   : GetPaymentMethodIdByPhId(documentPayment.PaymentMethodPhId);
		}

		/// <summary>
		/// A null Ph id or -1 yields null without a repository call. Otherwise the method is looked
		/// up with Constants.DeletedRecord.With, and its Id is returned, or null when none is
		/// found.
		/// </summary>
		private Guid? GetPaymentMethodIdByPhId(int? paymentMethodPhId)
		{
			if (paymentMethodPhId == null)
				return null;

			if (paymentMethodPhId == -1)
				return null;
			return ContainerProvider.Resolve<PaymentMethodRepository>().GetByPhId(paymentMethodPhId.Value, Constants.DeletedRecord.With)?.Id;
		}
	}
}
