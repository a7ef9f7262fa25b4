using ralsaLio.Eet;
using ralsaLio.Eet.Extensions;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Utils;
using ralsaLio.Utils.Calculations;
using System;
using System.Linq;

namespace ralsaLio.Models.Extensions
{
    public static class DocumentItemExtensions
    {
        /// <summary>
        /// Vytvori kopii dokument polozky
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static DocumentItem CreateCopy(this DocumentItem item)
        {
            // The copy keeps the same Id, so it stands for the same row as the original.
            var newItem = new DocumentItem
            {
                Id = item.Id,
                MasterId = item.MasterId,

                ItemTemplateId = item.ItemTemplateId,
                ItemTemplateType = item.ItemTemplateType,
                Code = item.Code,
                UnitOfMeasurement = item.UnitOfMeasurement,
                DiscountPercentage = item.DiscountPercentage,
                Text = item.Text,
                VatRate = item.VatRate,
                IsVatIncluded = item.IsVatIncluded,
                Quantity = item.Quantity,
                UnitPrice = item.UnitPrice,
                Price = item.Price,
                Vat = item.Vat,
                IsStockItem = item.IsStockItem,
                ParentItemId = item.ParentItemId,
                RelationType = item.RelationType,
                Centre = item.Centre,
                Operation = item.Operation,
                AdditionalText = item.AdditionalText,

                EetItemType = item.EetItemType
            };
            return newItem;
        }

        /// <summary>
        /// Creates sum of amounts from document item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static SumOfAmounts ToSumOfAmounts(this IDocumentItem item)
        {
            // TotalAmount is left at 0; only the tax base, VAT and rate are carried over.
            return new SumOfAmounts
            {
                TaxBase = item.Price,
                Vat = item.Vat,
                TotalAmount = 0,
                VatRate = item.VatRate
            };
        }

        /// <summary>
        /// Nastavi EetItemType pokud je EET aktivni, jinak nastavi prazdny EetItemType
        /// </summary>
        /// <param name="documentItem"></param>
        public static void SetEetItemType(this DocumentItem documentItem, EetItemType eetItemType)
        {
            // Whether EET is used depends on the current time, so the same input can give NotSet
            // on a different date.
            if (!RalsaLioEetClient.IsEetUsed(DateTimeOffset.Now))
            {
                documentItem.EetItemType = EetItemType.NotSet;
                return;
            }
            documentItem.EetItemType = eetItemType;
        }

        /// <summary>
        /// Odstrani nepodporovane EET typy z Eet polozky.
        /// </summary>
        /// <param name="documentItem"></param>
        /// <returns>Puvodni hodnota odstraneneho typu nebo null</returns>
        public static EetItemType? RemoveUnsupportedEetItemType(this DocumentItem documentItem)
        {
            // The list of unsupported types depends on whether the active company is a VAT payer;
            // an active company must be set.
            var eetItemTypes = CompanyCacheProvider.ActiveCompany.PayerType == Constants.PayerType.VatPayer
                ? EetItemTypeHelper.VatPayerUnsupportedEetItemTypes
                : EetItemTypeHelper.NotVatPayerUnsupportedEetItemTypes;

            foreach (var eetItemType in eetItemTypes)
            {
                if (documentItem.EetItemType == eetItemType)
                {
                    documentItem.EetItemType = EetItemType.NotSet;
                    // Only the first match is cleared and returned; a null result means the item
                    // was left unchanged.
                    return eetItemType;
                }
            }
            return null;
        }

        /// <summary>
        /// Nastavi 0% VatRate pokud je dokument item EET polozky nastavena nulova sazba DPH.
        /// </summary>
        /// <param name="documentItem"></param>
        /// <returns>Vraci true pokud byla nastavena nulova sazba DPH, false pokud nebyla nastavena</returns>
        public static bool SetZeroVatRateIfRequeiredByEetItemType(this DocumentItem documentItem)
        {
            if (!documentItem.EetItemType.IsZeroVatRateRequired())
            {
                return false;
            }
            // Returns false when the rate is already zero, so true means the rate really changed.
            if (documentItem.VatRate == 0)
            {
                return false;
            }
            documentItem.VatRate = 0;
            return true;
        }
    }
}
