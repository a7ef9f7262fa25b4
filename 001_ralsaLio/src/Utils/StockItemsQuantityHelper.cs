/*
 * Works out how much of a stock item can still be added to a document, and how many units of a
 * composite (complet or suite) its child items allow. Every path ends in a six-term subtraction,
 * and items of type CompletElement always yield zero. GetChildStockItemsAvailableQuantities pairs
 * each child with its available quantity. GetCompletLimits turns those pairs into per-child
 * minimum and maximum counts of the parent, which the remaining methods read to size the parent or
 * to validate a quantity. Services are resolved from ContainerProvider on every call, not cached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.Documents;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;

namespace ralsaLio.Utils
{
    public static class StockItemsQuantityHelper
    {
        /// <summary>
        /// Resolves StockItemService, asks it for the delayed quantity and sums this document's
        /// lines for the item before applying the formula.
        /// </summary>
        public static decimal GetAvailableQuantity(StockItem stockItem, Document document, CancellationToken token = default)
        {
            if (stockItem.Type == (int)StockItemType.CompletElement)
                return 0;

            var stockItemService = ContainerProvider.Resolve<StockItemService>();

            var delayedQuantity = stockItemService.GetStockItemDelayedQuantity(stockItem.Id, token);
            var currentDocumentQuantity = GetStockItemQuantityInDocument(document, stockItem.Id);

            return GetAvailableQuantity(stockItem.Quantity, stockItem.PhReservedQuantity, stockItem.ReclamationQuantity, delayedQuantity, currentDocumentQuantity, stockItem.ServicedQuantity);
        }

        /// <summary>
        /// Use this overload when the caller already has the delayed and document quantities, so no
        /// service is resolved.
        /// </summary>
        public static decimal GetAvailableQuantity(StockItem stockItem, decimal delayedQuantity, decimal currentDocumentQuantity)
        {
            if (stockItem.Type == (int)StockItemType.CompletElement)
                return 0;

            return GetAvailableQuantity(stockItem.Quantity, stockItem.PhReservedQuantity, stockItem.ReclamationQuantity, delayedQuantity, currentDocumentQuantity, stockItem.ServicedQuantity);
        }

        /// <summary>
        /// Example: quantity 10, reserved 2, reclamation 1, serviced 0, delayed 3 and document 1
        /// gives 3. The result is not clamped and can be negative.
        /// </summary>
        public static decimal GetAvailableQuantity(decimal quantity, decimal phReservedQuantity, decimal reclamationQuantity, decimal delayedQuantity, decimal currentDocumentQuantity, decimal servicedQuantity)
        {
            return quantity - phReservedQuantity - reclamationQuantity - servicedQuantity - delayedQuantity - currentDocumentQuantity;
        }

        public static decimal GetStockItemQuantityInDocument(Document document, System.Guid itemTemplateId)
        {
            return GetStockItemQuantityInDocument(document?.Items, itemTemplateId);
        }

        /// <summary>
        /// A null collection gives 0, and so does no match. Lines with a null template id or of
        /// type CompletElement are skipped. Matching lines are summed, so several lines for one
        /// item add up.
        /// </summary>
        public static decimal GetStockItemQuantityInDocument(IEnumerable<IDocumentItem> documentItems, System.Guid itemTemplateId)
        {
            if (documentItems == null)
                return 0;

            return documentItems
                .Where(i =>
                    i.ItemTemplateId != null
                    && i.ItemTemplateId == itemTemplateId
                    && i.ItemTemplateType != (int)StockItemType.CompletElement)
                .Sum(i => i.Quantity);
        }

        /// <summary>
        /// Skips children of type CompletElement and children whose own Quantity is zero. That
        /// Quantity later serves as the divisor in GetCompletLimits, so skipping zero keeps it from
        /// being a divisor. Children that cannot be reloaded are also left out of the result.
        /// </summary>
        public static List<System.Tuple<StockItem, decimal>> GetChildStockItemsAvailableQuantities(System.Guid completId, Document document, SellingPrice selectedSellingPrice, CancellationToken token = default)
        {
            var stockItemService = ContainerProvider.Resolve<StockItemService>();
            var delayedDocumentService = ContainerProvider.Resolve<DelayedDocumentRepository>();

            List<System.Tuple<StockItem, decimal>> childStockItemsData = new List<System.Tuple<StockItem, decimal>>();

            var childStockItems = stockItemService.GetChildStockItemsWithSellingPrice(completId, selectedSellingPrice, token);

            foreach (var subStockItem in childStockItems)
            {
                if (subStockItem.Type != (int)StockItemType.CompletElement && subStockItem.Quantity != 0)
                {
                    // The stock quantity in the formula comes from this reloaded item. The
                    // reserved, reclamation and serviced deductions come from the child record
                    // returned with the composite.
                    var stockItem = stockItemService.GetStockItem(subStockItem.Id, selectedSellingPrice, true, token);

                    if (stockItem != null)
                    {
                        var availableQuantity = GetAvailableQuantity(
                            stockItem.Quantity, subStockItem.PhReservedQuantity, subStockItem.ReclamationQuantity,
                            delayedDocumentService.GetDelayedDocumentItemsQuantity(subStockItem.Id, token),
                            GetStockItemQuantityInDocument(document, subStockItem.Id), subStockItem.ServicedQuantity);

                        childStockItemsData.Add(new System.Tuple<StockItem, decimal>(subStockItem, availableQuantity));
                    }
                }
            }

            return childStockItemsData;
        }

        /// <summary>
        /// A positive child Quantity sets only an upper bound, available / Quantity, and leaves the
        /// minimum at decimal.MinValue. A negative Quantity sets only a lower bound and leaves the
        /// maximum at decimal.MaxValue.
        /// </summary>
        public static List<CompletLimit> GetCompletLimits(List<System.Tuple<StockItem, decimal>> childStockItemsAvailableQuantities)
        {
            var childMinMaxQuantity = new List<CompletLimit>();
            foreach (var item in childStockItemsAvailableQuantities)
            {
                decimal minQuantity = decimal.MinValue;
                decimal maxQuantity = decimal.MaxValue;

                if (item.Item1.Quantity > 0)
                {
                    var quantity = item.Item2;
                    // Serial-numbered children count only whole units. Example: available 7.5 is
                    // floored to 7, and with Quantity 2 the maximum becomes 3.5.
                    if (item.Item1.HasSerialNumber)
                        quantity = System.Math.Floor(quantity);
                        
                    maxQuantity = quantity / item.Item1.Quantity;
                }
                else
                {
                    var quantity = item.Item2;
                    // Example: available -3.2 is ceiled to -3, and with Quantity -2 the minimum
                    // becomes 1.5.
                    if (item.Item1.HasSerialNumber)
                        quantity = System.Math.Ceiling(quantity);

                    minQuantity = quantity / item.Item1.Quantity;
                }

                childMinMaxQuantity.Add(new CompletLimit
                {
                    ChildStockItem = item.Item1,
                    MinQuantity = minQuantity,
                    MaxQuantity = maxQuantity
                });
            }

            return childMinMaxQuantity;
        }

        /// <summary>
        /// Returns null when no child has a positive Quantity. Suite children are ignored unless
        /// they are all that remain. Example: maxima 5.5 and 3.5 with edited quantity 1 give 2.5,
        /// floored to 2. Any result at or below 0 becomes 0.
        /// </summary>
        public static decimal? GetAvailableQuantityOfCompletOrSuite(List<System.Tuple<StockItem, decimal>> childAvailableQuantities, decimal editedItemQuantity)
        {
            var limits = GetCompletLimits(childAvailableQuantities);

            limits = limits.Where(i => i.ChildStockItem.Quantity > 0).ToList();

            if (!limits.Any())
                return null;

            if (limits.Any(i => i.ChildStockItem.Type != (int)StockItemType.Suite))
                limits = limits.Where(i => i.ChildStockItem.Type != (int)StockItemType.Suite).ToList();

            var completAvailableQantity = limits.Min(i => i.MaxQuantity) - editedItemQuantity;
            completAvailableQantity = completAvailableQantity <= 0 ? 0 : System.Math.Floor(completAvailableQantity);
            
            return completAvailableQantity;
        }

        public static bool HasCompletReservedChild(List<CompletLimit> completLimits, decimal editedItemQuantity)
        {
            return HasCompletChildWithLimitedQuantity(completLimits, editedItemQuantity, GetPhReservedQuantityOfChildStockItem);
        }

        public static bool HasCompletServicedChild(List<CompletLimit> completLimits, decimal editedItemQuantity)
        {
            return HasCompletChildWithLimitedQuantity(completLimits, editedItemQuantity, GetServicedQuantityOfChildStockItem);
        }

        /// <summary>
        /// True when a non-suite child's maximum is below the edited quantity and the selector
        /// reports a positive amount for that child.
        /// </summary>
        private static bool HasCompletChildWithLimitedQuantity(List<CompletLimit> completLimits, decimal editedItemQuantity, System.Func<StockItem, decimal> getLimitedQuantityFunc)
        {
            return completLimits
                .Where(i => i.ChildStockItem.Type != (int)StockItemType.Suite)
                .Any(i =>
               {
                   var availableQuantity = decimal.MaxValue;

                   try
                   {
                       // MaxQuantity may still be decimal.MaxValue, so subtracting a negative
                       // edited quantity overflows. The catch then leaves availableQuantity at
                       // MaxValue, so that child does not count.
                       availableQuantity = i.MaxQuantity - editedItemQuantity;
                   }
                   catch (System.OverflowException)
                   {
                   }

                   return availableQuantity < System.Decimal.Zero && getLimitedQuantityFunc(i.ChildStockItem) > 0;
               });
        }

        private static decimal GetPhReservedQuantityOfChildStockItem(StockItem stockItem)
        {
            return stockItem.PhReservedQuantity;
        }

        private static decimal GetServicedQuantityOfChildStockItem(StockItem stockItem)
        {
            return stockItem.ServicedQuantity;
        }

        /// <summary>
        /// A null division list means no division forbids negative stock, so the quantity is
        /// accepted. Suite children are not checked.
        /// </summary>
        public static bool IsQuantityOfCompletValid(List<CompletLimit> completLimits, decimal itemQuantity, List<WarehouseDivision> warehouseDivisions)
        {
            if (warehouseDivisions == null)
            {
                return true;
            }

            completLimits = completLimits.Where(i => i.ChildStockItem.Type != (int)StockItemType.Suite).ToList();

            foreach (var completLimit in completLimits)
            {
                // A child outside its range rejects the quantity only if its division is in the
                // list and disallows negative stock. A division that is not listed lets it pass.
                // Two divisions with the same Id make SingleOrDefault throw.
                if (!(completLimit.MinQuantity <= itemQuantity && completLimit.MaxQuantity >= itemQuantity))
                {
                    var childWarehouse = warehouseDivisions.SingleOrDefault(wh => wh.Id.Equals(completLimit.ChildStockItem.WarehouseDivisionId));
                    if (childWarehouse != null && childWarehouse.AllowNegativeStockQuantity == false)
                        return false;
                }
            }

            return true;
        }
    }
}
