/*
 * Totals a document's items into the amounts reported for an EET sale. Each item takes exactly one
 * branch chosen by its EET item type. That branch adds the item's price to SaleTotalAmount and to
 * the partial totals for its type, and taxed items are further split by VAT rate into tax base and
 * VAT. The totals are built in a separate result object, copied onto the target amounts, and then
 * the partial totals are passed through ZeroToNull, in that order. The document's rounding amount
 * affects only the grand total.
 */
using Velsara.Eet.Constants;
using Velsara.Eet.Exceptions;
using Velsara.Eet.Models;
using Velsara.Eet.Models.Interfaces;
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using Velsara.Eet.Resources;
using Velsara.Common.Util;
using Velsara.Calculations.Constants;

namespace Velsara.Eet.Calculations {
	public class DocumentEetCalculationService {
		/// <summary>
		/// Spočítá hodnoty částek pro provedení eetSale.
		/// </summary>
		public void CalculateAndSetEetAmounts(IAlredorEetDocument document) {
			// The document is both the source of items and rounding and the IEetSaleAmounts
			// target, so the results are written back onto the same object.
			CalculateAndSetEetAmounts(document, document.Items, document.RoundingAmount);
		}

		/// <summary>
		/// Spočítá hodnoty částek pro provedení eetSale.
		/// </summary>
		public void CalculateAndSetEetAmounts(IEetSaleAmounts saleAmounts, IEnumerable<IAlredorEetDocumentItem> documentItems, decimal documentRoundingAmount) {
			// Nothing is written to saleAmounts until the whole loop has finished, so an exception
			// from an unsupported item type or a non-zero VAT rate leaves the target untouched.
			SaleAmountsCalculationResult calculationResult = CalculateEetAmounts(documentItems, documentRoundingAmount);
			SetCalculationResultToEetSaleAmounts(calculationResult, saleAmounts);
			// Must run after the copy, because the copy writes every partial total and would
			// overwrite any conversion done before it.
			ConvertZeroEetPartialAmountsToNull(saleAmounts);
		}

		/// <summary>
		/// Sums into a fresh result object on every call, so totals never carry over between
		/// documents; an empty item list yields zeros plus the rounding amount.
		/// </summary>
		private SaleAmountsCalculationResult CalculateEetAmounts(IEnumerable<IAlredorEetDocumentItem> documentItems, decimal documentRoundingAmount) {
			var calculationResult = new SaleAmountsCalculationResult();

			foreach (IAlredorEetDocumentItem item in documentItems) {
				// Pro typ položky musí být použita pouze jedna částka.
				switch (item.AlredorEetItemType) {
					case AlredorEetItemType.NotSet:
						CalculateEetAmountsOfNotSetEetItemType(calculationResult, item);
						break;
					case AlredorEetItemType.Coupon:
						CalculateEetAmountsOfCouponEetItemType(calculationResult, item);
						break;
					case AlredorEetItemType.UsedGoodsBasicVatRate:
						// The zero-rate check runs before anything is added. Used goods and exempt
						// items count their Price, not PriceWithVat.
						EnsureThatItemHasZeroVatRate(item);
						calculationResult.SaleTotalAmount += item.Price;
						calculationResult.UsedGoodsSaleWithBasicVatRateTotalAmount += item.Price;
						break;

					case AlredorEetItemType.UsedGoodsFirstReducedVatRate:
						EnsureThatItemHasZeroVatRate(item);
						calculationResult.SaleTotalAmount += item.Price;
						calculationResult.UsedGoodsSaleWithFirstReducedVatRateTotalAmount += item.Price;
						break;

					case AlredorEetItemType.UsedGoodsSecondReducedVatRate:
						EnsureThatItemHasZeroVatRate(item);
						calculationResult.SaleTotalAmount += item.Price;
						calculationResult.UsedGoodsSaleWithSecondReducedVatRateTotalAmount += item.Price;
						break;

					case AlredorEetItemType.Exempt:
						EnsureThatItemHasZeroVatRate(item);
						calculationResult.SaleTotalAmount += item.Price;
						calculationResult.TaxFreeTaxBaseTotalAmount += item.Price;
						break;

					case AlredorEetItemType.TravelService:
						EnsureThatItemHasZeroVatRate(item);
						// Travel services are the only zero-rate type counted at PriceWithVat
						// rather than Price.
						calculationResult.SaleTotalAmount += item.PriceWithVat;
						calculationResult.TravelServiceTotalAmount += item.PriceWithVat;
						break;

					default:
						// Any other item type value fails the whole calculation here instead of
						// being dropped from the totals.
						throw new NotImplementedException(string.Format("{0}.{1:G} is not implemented.", nameof(AlredorEetItemType), item.AlredorEetItemType));
				}
			}

			// Rounding enters only the grand total. Example: items summing to 99.60 with rounding
			// 0.40 give SaleTotalAmount 100.00, and the partial totals stay as they were.
			calculationResult.SaleTotalAmount += documentRoundingAmount;

			return calculationResult;
		}

		/// <summary>
		/// Copies SaleTotalAmount plus thirteen partial totals field by field, so a new amount
		/// field needs a line here and in the zero conversion.
		/// </summary>
		public void SetCalculationResultToEetSaleAmounts(SaleAmountsCalculationResult calculationResult, IEetSaleAmounts saleAmounts) {
			saleAmounts.SaleTotalAmount = calculationResult.SaleTotalAmount;
			saleAmounts.BasicVatRateTotalTaxBase = calculationResult.BasicVatRateTotalTaxBase;
			saleAmounts.BasicVatRateTotalVat = calculationResult.BasicVatRateTotalVat;
			saleAmounts.FirstReducedVatRateTotalTaxBase = calculationResult.FirstReducedVatRateTotalTaxBase;
			saleAmounts.FirstReducedVatRateTotalVat = calculationResult.FirstReducedVatRateTotalVat;
			saleAmounts.SecondReducedVatRateTotalTaxBase = calculationResult.SecondReducedVatRateTotalTaxBase;
			saleAmounts.SecondReducedVatRateTotalVat = calculationResult.SecondReducedVatRateTotalVat;
			saleAmounts.IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount = calculationResult.IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount;
			saleAmounts.SubsequentDrawingOrSettlementPaymentsTotalAmount = calculationResult.SubsequentDrawingOrSettlementPaymentsTotalAmount;
			saleAmounts.UsedGoodsSaleWithBasicVatRateTotalAmount = calculationResult.UsedGoodsSaleWithBasicVatRateTotalAmount;
			saleAmounts.UsedGoodsSaleWithFirstReducedVatRateTotalAmount = calculationResult.UsedGoodsSaleWithFirstReducedVatRateTotalAmount;
			saleAmounts.UsedGoodsSaleWithSecondReducedVatRateTotalAmount = calculationResult.UsedGoodsSaleWithSecondReducedVatRateTotalAmount;
			saleAmounts.TaxFreeTaxBaseTotalAmount = calculationResult.TaxFreeTaxBaseTotalAmount;
			saleAmounts.TravelServiceTotalAmount = calculationResult.TravelServiceTotalAmount;
		}

		/// <summary>
		/// Hodnota částek se 0 nemá nastavovat, hodnoty se nastavují pouze pokud není 0.
		/// </summary>
		public void ConvertZeroEetPartialAmountsToNull(IEetPartialSaleAmounts saleAmounts) {
			// Only the thirteen partial totals are converted; SaleTotalAmount keeps its value even
			// when it is zero.
			saleAmounts.BasicVatRateTotalTaxBase = saleAmounts.BasicVatRateTotalTaxBase.ZeroToNull();
			saleAmounts.BasicVatRateTotalVat = saleAmounts.BasicVatRateTotalVat.ZeroToNull();
			saleAmounts.FirstReducedVatRateTotalTaxBase = saleAmounts.FirstReducedVatRateTotalTaxBase.ZeroToNull();
			saleAmounts.FirstReducedVatRateTotalVat = saleAmounts.FirstReducedVatRateTotalVat.ZeroToNull();
			saleAmounts.SecondReducedVatRateTotalTaxBase = saleAmounts.SecondReducedVatRateTotalTaxBase.ZeroToNull();
			saleAmounts.SecondReducedVatRateTotalVat = saleAmounts.SecondReducedVatRateTotalVat.ZeroToNull();
			saleAmounts.IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount = saleAmounts.IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount.ZeroToNull();
			saleAmounts.SubsequentDrawingOrSettlementPaymentsTotalAmount = saleAmounts.SubsequentDrawingOrSettlementPaymentsTotalAmount.ZeroToNull();
			saleAmounts.UsedGoodsSaleWithBasicVatRateTotalAmount = saleAmounts.UsedGoodsSaleWithBasicVatRateTotalAmount.ZeroToNull();
			saleAmounts.UsedGoodsSaleWithFirstReducedVatRateTotalAmount = saleAmounts.UsedGoodsSaleWithFirstReducedVatRateTotalAmount.ZeroToNull();
			saleAmounts.UsedGoodsSaleWithSecondReducedVatRateTotalAmount = saleAmounts.UsedGoodsSaleWithSecondReducedVatRateTotalAmount.ZeroToNull();
			saleAmounts.TaxFreeTaxBaseTotalAmount = saleAmounts.TaxFreeTaxBaseTotalAmount.ZeroToNull();
			saleAmounts.TravelServiceTotalAmount = saleAmounts.TravelServiceTotalAmount.ZeroToNull();
		}

		/// <summary>
		/// Tax base comes from Price and VAT from Vat. An item whose rate type is none of these
		/// three adds nothing here, though its caller still adds it to SaleTotalAmount.
		/// </summary>
		private void CalculateEetAmountsOfVatRateDependentEetItemType(SaleAmountsCalculationResult calculationResult, IAlredorEetDocumentItem item) {
			if (item.AlredorVatRateType == VatRateTypeEnum.BasicVatRate) {
				calculationResult.BasicVatRateTotalTaxBase += item.Price;
				calculationResult.BasicVatRateTotalVat += item.Vat;
			} else if (item.AlredorVatRateType == VatRateTypeEnum.FirstReducedVatRate) {
				calculationResult.FirstReducedVatRateTotalTaxBase += item.Price;
				calculationResult.FirstReducedVatRateTotalVat += item.Vat;
			} else if (item.AlredorVatRateType == VatRateTypeEnum.SecondReducedVatRate) {
				calculationResult.SecondReducedVatRateTotalTaxBase += item.Price;
				calculationResult.SecondReducedVatRateTotalVat += item.Vat;
			}
		}

		private void CalculateEetAmountsOfNotSetEetItemType(SaleAmountsCalculationResult calculationResult, IAlredorEetDocumentItem item) {
			// A normal item counts PriceWithVat and is split by rate. A reverse-charge item counts
			// only Price, which goes to the tax-free base with no VAT.
			if (!item.ReverseCharge) {
				calculationResult.SaleTotalAmount += item.PriceWithVat;
				CalculateEetAmountsOfVatRateDependentEetItemType(calculationResult, item);
			} else {
				calculationResult.SaleTotalAmount += item.Price;
				calculationResult.TaxFreeTaxBaseTotalAmount += item.Price;
			}
		}

		/// <summary>
		/// Example at basic rate with Price 100, Vat 21, PriceWithVat 121: the basic base rises by
		/// 100, VAT by 21, the total by 121 and the intended payments by 121. With -100, -21, -121,
		/// the bases fall, the total gets -121 then +121, and the subsequent payments rise by 121.
		/// </summary>
		private void CalculateEetAmountsOfCouponEetItemType(SaleAmountsCalculationResult calculationResult, IAlredorEetDocumentItem item) {
			CalculateEetAmountsOfVatRateDependentEetItemType(calculationResult, item);
			calculationResult.SaleTotalAmount += item.PriceWithVat;

			if (item.PriceWithVat >= 0) {
				calculationResult.IntendedSubsequentDrawingOrSettlementPaymentsTotalAmount += item.PriceWithVat;
			} else {
				var priceWithoutVat = Math.Abs(item.PriceWithVat);
				calculationResult.SaleTotalAmount += priceWithoutVat;
				calculationResult.SubsequentDrawingOrSettlementPaymentsTotalAmount += priceWithoutVat;
			}
		}

		/// <summary>
		/// Throws before the caller adds anything for the item.
		/// </summary>
		private void EnsureThatItemHasZeroVatRate(IAlredorEetDocumentItem item) {
			if (item.AlredorVatRateType != VatRateTypeEnum.ZeroVatRate) {
				throw new EetCalculationException(string.Format("Item with {0} = {1:G} has to be in zero vat rate.", nameof(AlredorEetItemType), item.AlredorEetItemType));
			}
		}
	}
}
