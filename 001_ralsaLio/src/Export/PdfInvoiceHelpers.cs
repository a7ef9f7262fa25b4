/*
 * Static helpers that turn document data into PDF invoice inputs: running price and VAT totals,
 * one PdfDocumentItem per document item, and issuer name and email. GetDocumentItem is called once
 * per item index and shares the notPrintedChildItems list between calls. A parent whose children
 * have mixed VAT settings records its Id in that list, so its children, processed later, get
 * flagged. Totals can be built item by item with SetPdfInvoiceSumData or taken whole from the
 * document's rate fields.
 */
using Velsara.Pdf.Model;
using Velsara.Pdf.PDF;
using System;
using System.Collections.Generic;
using System.Linq;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Utils.Calculations;

namespace ralsaLio.Export
{
    internal static class PdfInvoiceHelpers
    {
        /// <summary>
        /// Adds one item's Price and Vat to the running totals in data; called per index, so the
        /// totals are only complete once every item has been visited. ElementAt walks the sequence,
        /// so the index must lie within Items.
        /// </summary>
        internal static void SetPdfInvoiceSumData(IDocument document, int index, PdfInvoiceSumData data)
        {
            var item = document.Items.ElementAt(index);
            data.SumNotLiquidationPriceFromItems += item.Price;
            data.SumNotLiquidationVatFromItems += item.Vat;
        }

        /// <summary>
        /// Overwrites rather than adds: the price total takes the three rate prices plus
        /// document.Price, while the VAT total sums only the three VAT fields.
        /// </summary>
        internal static void SetPdfInvoiceSumDataFromRates(IDocument document, PdfInvoiceSumData data)
        {
            data.SumPriceFromRates = document.PriceHigh + document.PriceLow + document.PriceThird + document.Price;
            data.SumVatFromRates = document.PriceHighVat + document.PriceLowVat + document.PriceThirdVat;
            data.Rounding = document.RoundingAmount;
        }

        /// <summary>
        /// Builds the PDF row for one item. For template type 4 or 6 with child printing off,
        /// children with relation 2 or 3 are folded into the parent row when they all share one VAT
        /// rate and one VAT-included flag. Otherwise the parent is flagged and its Id is stored for
        /// later calls.
        /// </summary>
        internal static PdfDocumentItem GetDocumentItem(IDocument document, int index, bool isStockItemChildPrintingAllowed, List<Guid> notPrintedChildItems)
        {
            const decimal constantQuantityValue = 1;
            var documentItem = document.Items.ElementAt(index);
            var item = CreatePdfDocumentItem(documentItem);
            // With child printing allowed, these parents take the else branch and are printed like
            // any other item.
            if ((documentItem.ItemTemplateType == 4 || documentItem.ItemTemplateType == 6) && !isStockItemChildPrintingAllowed)
            {
                var sumItems = document.Items.Where(i => i.ParentItemId == documentItem.Id &&
                                                         (i.RelationType == 3 || i.RelationType == 2)).ToList();
                // Distinct count under two also holds for zero children; then nothing is folded
                // and only the defaults below apply.
                var vatChecker = sumItems.Select(x => x.VatRate).Distinct().Count() < 2;
                var isVatIncludedChecker = sumItems.Select(x => x.IsVatIncluded).Distinct().Count() < 2;
                if (vatChecker && isVatIncludedChecker)
                {
                    // FirstOrDefault gives false when there are no children.
                    item.CompletOrSuiteItemsIsVatIncluded = sumItems.Select(x => x.IsVatIncluded).FirstOrDefault();

                    // A zero quantity would make the division below fail, so it is replaced with
                    // 1.
                    if (item.Quantity == default(decimal))
                    {
                        item.Quantity = constantQuantityValue;
                    }

                    // Example: parent qty 2 at unit price 10, child qty 4 at unit price 5: unit
                    // price becomes 10 + (5*4)/2 = 20, while Price and PriceVat just add the
                    // child's totals.
                    foreach (var documentRelationItem in sumItems)
                    {
                        // Every child has the same rate here, so the last one assigned is that
                        // rate.
                        item.VatRate = documentRelationItem.VatRate;
                        item.UnitPrice = item.UnitPrice + ((documentRelationItem.UnitPrice * documentRelationItem.Quantity) / item.Quantity);
                        item.Price += documentRelationItem.Price;
                        item.PriceVat += documentRelationItem.Vat;
                    }
                }
                else
                {
                    item.IsCompletOrSuiteWithChildrenInDifferentVatRate = true;
                    // The parent's Id is stored, not its children's; later calls match children
                    // against it through ParentItemId.
                    notPrintedChildItems.Add(documentItem.Id);
                }
            }
            else
            {
                // A child is flagged only if its parent was handled by an earlier call; a parent
                // appearing later in Items has not yet added its Id.
                var hasCompletOrSuiteRelationWithDifferentVatRate = false;
                if (documentItem.RelationType == 3 || documentItem.RelationType == 2)
                {
                    if (notPrintedChildItems.Any(i => i == documentItem.ParentItemId))
                    {
                        hasCompletOrSuiteRelationWithDifferentVatRate = true;
                    }
                }
                item.HasCompletOrSuiteRelationWithDifferentVatRate = hasCompletOrSuiteRelationWithDifferentVatRate;
            }

            return item;
        }

        /// <summary>
        /// Copies the item's fields one to one, renaming UnitOfMeasurement to Unit, Vat to PriceVat
        /// and AdditionalText to Note, and starts with the different-rate flag cleared.
        /// </summary>
        private static PdfDocumentItem CreatePdfDocumentItem(IDocumentItem documentItem)
        {
            return new PdfDocumentItem
            {
                ItemTemplateType = documentItem.ItemTemplateType,
                Code = documentItem.Code,
                Unit = documentItem.UnitOfMeasurement,
                Quantity = documentItem.Quantity,
                Text = documentItem.Text,
                IsVatIncluded = documentItem.IsVatIncluded,
                DiscountPercentage = documentItem.DiscountPercentage,
                UnitPrice = documentItem.UnitPrice,
                Price = documentItem.Price,
                VatRate = documentItem.VatRate,
                PriceVat = documentItem.Vat,
                RelationType = documentItem.RelationType,
                IsCompletOrSuiteWithChildrenInDifferentVatRate = false,
                Note = documentItem.AdditionalText
            };
        }

        /// <summary>
        /// For MPohoda sync the issuer is the current user's full name; otherwise it is
        /// settings.Issued, or an empty string when that is null.
        /// </summary>
        public static string GetIssuedName(Settings settings)
        {
            return settings.SyncType == SyncTypeEnum.MPohoda ? MphUserProvider.CurrentUser.FullName : settings.Issued ?? string.Empty;
        }

        /// <summary>
        /// Only MPohoda sync supplies an email, the current user's UserName; every other sync type
        /// gets an empty string.
        /// </summary>
        public static string GetIssuedEmail(Settings settings)
        {
            return settings.SyncType == SyncTypeEnum.MPohoda ? MphUserProvider.CurrentUser.UserName : string.Empty;
        }

        /// <summary>
        /// Both conditions are needed, so the flag in settings has no effect outside MPohoda sync.
        /// </summary>
        public static bool IsIssueEmailPrinted(Settings settings)
        {
            return (settings.SyncType == SyncTypeEnum.MPohoda) && settings.IsIssuedEmailPrinted;
        }
    }
}
