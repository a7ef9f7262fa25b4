/*
 * Wraps a lazily built library document calculation service and the rounding settings that both it
 * and CalculationHelper use. Three pieces of state are shared: the VAT method determining info,
 * the cash-payment flag with the RoundingInfo derived from it, and the cached library service.
 * Changing either of the first two drops the cache so the next call rebuilds it.
 * InitializeVatCalculationMethodDeterminingInfo must run before any price calculation or
 * VatCalculationMethod read, otherwise the lazy getter throws. Item recalculation first turns
 * quantity, unit price and discount into a price, then splits that price into tax base and VAT and
 * writes both back onto the item.
 */
using ralsaLio.Constants;
using ralsaLio.Exceptions;
using ralsaLio.Models;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.Extensions;
using ralsaLio.Providers;
using ralsaLio.Utils.Attributes;
using ralsaLio.Utils.Extensions;
using Velsara.Calculations;
using Velsara.Calculations.DataModels;
using Velsara.Calculations.DocumentCalculation;
using Velsara.Calculations.Rounding.DataModels;
using Velsara.Calculations.Rounding.Enums;
using Velsara.Calculations.VatCalculation.Constants;
using Velsara.Calculations.VatCalculation.DataModels;
using Velsara.Common.Util;
using System;
using static ralsaLio.Utils.Extensions.Extensions;

namespace ralsaLio.Utils.Calculations
{
    /// <summary>
    /// Instances start in cash mode, with document precision 1.00, until SetIsCashPaymentType is
    /// called.
    /// </summary>
    [IocRegisterIncludingInterfacesAsSingleton]
    public class DocumentCalculationService
    {
        private AlredorDocumentCalculationService alredorDocumentCalculationService;
        VatCalculationMethodDeterminingInfo vatCalculationMethodDeterminingInfo;

        private bool isCashPaymentType;

        /// <summary>
        /// The object is replaced, not mutated, whenever the payment type is set, so readers
        /// holding the old object keep the old settings.
        /// </summary>
        public RoundingInfo RoundingInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Built on first use from the current RoundingInfo and determining info, and cached until
        /// either of them changes.
        /// </summary>
        private AlredorDocumentCalculationService AlredorDocumentCalculationService
        {
            get
            {
                if (alredorDocumentCalculationService is null)
                {
                    if (vatCalculationMethodDeterminingInfo is null)
                    {
                        throw new Exception("VAT calculation method determining info not specified.");
                    }

                    alredorDocumentCalculationService = AlredorCalculationServiceProvider.Instance.CreateDocumentCalculationService(RoundingInfo, vatCalculationMethodDeterminingInfo);
                }

                return alredorDocumentCalculationService;
            }
        }

        /// <summary>
        /// Reading this forces the library service to be created, so it throws when no determining
        /// info has been set.
        /// </summary>
        public VatCalculationMethodEnum VatCalculationMethod => AlredorDocumentCalculationService.VatCalculationMethod;

        private bool IsCashPaymentType
        {
            // Every assignment rebuilds RoundingInfo and drops the cache, even when the value is
            // unchanged.
            set
            {
                isCashPaymentType = value;
                RoundingInfo = GetRoundingInfo(isCashPaymentType);

                // clear current instance of AlredorDocumentCalculationService
                // proper instance is created automatically in getter
                alredorDocumentCalculationService = null;
            }
            get => isCashPaymentType;
        }

        public DocumentCalculationService()
        {
            // Assigning through the setter ensures RoundingInfo is never null after construction.
            IsCashPaymentType = true;
        }
        public void InitializeVatCalculationMethodDeterminingInfo(VatCalculationMethodDeterminingInfo vatCalculationMethodDeterminingInfo)
        {
            // The cached library service is cleared here, so the next use builds it with the new info.
            this.vatCalculationMethodDeterminingInfo = vatCalculationMethodDeterminingInfo;
            alredorDocumentCalculationService = null;
        }

        public void SetIsCashPaymentType(RoundingDocumentType roundingDocumentType)
        {
            // Only Math2One counts as cash; any other type switches document rounding to 0.01.
            IsCashPaymentType = roundingDocumentType == RoundingDocumentType.Math2One;
        }

        /// <summary>
        /// Works on the object from CreateCopy and adds addedQuantity, so negative values subtract.
        /// The output is null and the result false when the library rejects the values or the new
        /// quantity falls outside TestRangeQuantity's bounds.
        /// </summary>
        public bool CanChangeDocumentItemQuantity(DocumentItem item, decimal addedQuantity, out DocumentItem modifiedItem)
        {
            var itemCopy = item.CreateCopy();
            itemCopy.Quantity += addedQuantity;

            itemCopy = RecalculateDocumentItem(itemCopy);

            // Quantity is range-checked only after recalculation has succeeded.
            if (itemCopy != null && !itemCopy.Quantity.TestRangeQuantity())
            {
                itemCopy = null;
            }

            modifiedItem = itemCopy;

            return (modifiedItem != null);
        }

        public DocumentItem RecalculateDocumentItem(DocumentItem item)
        {
            return RecalculateItem(item);
        }

        public CalculableItem RecalculateCalculableItem(CalculableItem item)
        {
            return RecalculateItem(item);
        }

        /// <summary>
        /// Mutates and returns the same instance; on failure it returns null and leaves Price and
        /// Vat untouched.
        /// </summary>
        TItem RecalculateItem<TItem>(TItem calculableItem) where TItem : class, ICalculableItem
        {
            var priceAndVatValues = CalculateItemPriceAndVat(calculableItem);
            if (priceAndVatValues is null)
            {
                return null;
            }

            // Price receives the library's tax base, not the intermediate price computed from
            // quantity and unit price.
            calculableItem.Price = priceAndVatValues.Price;
            calculableItem.Vat = priceAndVatValues.VAT;

            return calculableItem;
        }

        public PriceAndVatValues CalculateItemPriceAndVat(ICalculableItem calculableItem)
        {
            // Uses the item's own unit price; the overload below lets a caller substitute another.
            return CalculateItemPriceAndVat(calculableItem, calculableItem.UnitPrice);
        }

        public PriceAndVatValues CalculateItemPriceAndVat(ICalculableItem calculableItem, decimal unitPrice)
        {
            return CalculateItemPriceAndVatValues(calculableItem.Quantity, unitPrice, calculableItem.DiscountPercentage, calculableItem.IsVatIncluded, calculableItem.VatRate);
        }

        public StockItem RecalculateStockItem(StockItem stockItem)
        {
            // Quantity 1 makes Price and Vat per-unit figures for the stock item.
            var priceAndVatValues = CalculateItemPriceAndVatValues(1, stockItem.UnitPrice, stockItem.DiscountPercentage, stockItem.IsVatIncluded, stockItem.VatRate);
            if (priceAndVatValues is null)
            {
                return null;
            }

            stockItem.Price = priceAndVatValues.Price;
            stockItem.Vat = priceAndVatValues.VAT;

            return stockItem;
        }

        private PriceAndVatValues CalculateItemPriceAndVatValues(decimal quantity, decimal unitPrice, decimal discount, bool isVatIncluded, int vatSort, bool reverseCharge = false)
        {
            // An unknown VatRate sort yields a null rate item, which is passed on to the library
            // as is.
            var vatRateItem = CalculationHelper.GetVatRateItem(vatSort);

            if (!TryCalculatePriceAndVat(quantity, unitPrice, discount, isVatIncluded, vatRateItem, out var priceAndVat))
            {
                return null;
            }

            // Reverse charge keeps the computed price but zeroes the VAT.
            if (reverseCharge)
            {
                priceAndVat.VAT = decimal.Zero;
            }

            return priceAndVat;
        }

        private bool TryCalculatePriceAndVat(decimal quantity, decimal unitPrice, decimal discount, bool isVatIncluded, VatRateItem vatRateItem, out PriceAndVatValues result)
        {
            // Step one gets the price from unit price, quantity and discount; step two splits that
            // price into tax base and VAT, passing isVatIncluded through.
            CommonOperationResult<decimal> priceCalculationResult = AlredorDocumentCalculationService.CalculatePriceFromUnitPriceAndQuantity(unitPrice, quantity, discount);
            if (!priceCalculationResult.IsOk)
            {
                // Failure results carry zeros, so callers must check the return value rather than
                // these fields.
                result = new PriceAndVatValues();
                return false;
            }

            CommonOperationResult<TaxBaseAndVat> result2 = AlredorDocumentCalculationService.CalculateTaxBaseAndVatFromPrice(priceCalculationResult.Value, vatRateItem, isVatIncluded);
            if (!result2.IsOk)
            {
                result = new PriceAndVatValues();
                return false;
            }
            result = new PriceAndVatValues
            {
                Price = result2.Value.TaxBase,
                VAT = result2.Value.Vat
            };
            return true;
        }

        public decimal CalculatePriceWithoutVatFromPriceWithVat(decimal amountWithVat, VatRateItem vatRateItem)
        {
            // Depends on the lazy library service, so the determining info must already be set.
            return AlredorDocumentCalculationService.CalculateTaxBaseFromPriceWithVat(amountWithVat, vatRateItem);
        }
        /// <summary>
        /// Every method is Regular: quantity and unit price keep four decimals; discount, amount
        /// and VAT keep two; the document total uses whole units for cash payment and 0.01
        /// otherwise.
        /// </summary>
        private RoundingInfo GetRoundingInfo(bool isCashTypeOfPayment)
        {
            return new RoundingInfo
            {
                RoundingMethodForQuantity = RoundingMethod.Regular,
                PrecisionForQuantity = 0.0001m,
                RoundingMethodForUnitPrice = RoundingMethod.Regular,
                PrecisionForUnitPrice = 0.0001m,
                RoundingMethodForDiscountPercentage = RoundingMethod.Regular,
                PrecisionForDiscountPercentage = 0.01m,
                RoundingMethodForAmount = RoundingMethod.Regular,
                PrecisionForAmount = 0.01m,
                RoundingMethodForVat = RoundingMethod.Regular,
                PrecisionForVat = 0.01m,
                RoundingMethodForDocument = RoundingMethod.Regular,
                PrecisionForDocument = (isCashTypeOfPayment) ? 1.00m : 0.01m
            };
        }
    }
}
