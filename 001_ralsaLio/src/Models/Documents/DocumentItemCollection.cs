using ralsaLio.Exceptions;
using ralsaLio.Models.Extensions;
using ralsaLio.Providers;
using ralsaLio.Utils;
using ralsaLio.Utils.Calculations;
using System;
using System.Collections.Generic;
using System.Linq;
using Velsara.Common.Extensions;

namespace ralsaLio.Models.Documents
{
    /// <summary>
    /// Observable collection for document items
    /// </summary>
    /// <typeparam name="TDocumentItem">Document item type</typeparam>
    public class DocumentItemCollection<TDocumentItem> : RangeSupportObservableCollection<TDocumentItem>
        where TDocumentItem : IDocumentItem
    {
        /// <summary>
        /// Add item and recalculate all
        /// </summary>
        /// <param name="documentItem">new item for list</param>
        /// <returns>Operation result</returns>
        public bool AddSafely(TDocumentItem documentItem)
        {
            // Totals are checked on a projected copy first. The collection is changed only after
            // CalculateDocumentAmounts succeeds, so a rejected add leaves the items and their
            // observers untouched.
            var items = this.Select(i => i.ToSumOfAmounts()).ToList();
            items.Add(documentItem.ToSumOfAmounts());
            try
            {
                CalculationHelper.CalculateDocumentAmounts(items);
            }
            catch (DocumentAmountsCalculationException)
            {
                // Only a calculation failure is turned into false. Any other exception still
                // propagates.
                return false;
            }

            Add(documentItem);
            return true;
        }

        /// <summary>
        /// Add items and recalculate all
        /// </summary>
        /// <param name="documentItems">New items</param>
        /// <returns>Operation result</returns>
        public bool AddRangeSafely(List<TDocumentItem> documentItems)
        {
            var items = this.Select(i => i.ToSumOfAmounts()).ToList();
            items.AddRange(documentItems.Select(i => i.ToSumOfAmounts()));
            try
            {
                CalculationHelper.CalculateDocumentAmounts(items);
            }
            catch (DocumentAmountsCalculationException)
            {
                return false;
            }

            // On UWP the items are added one at a time, raising one Add notification per item
            // instead of a single range notification.
            if (ContainerProvider.Resolve<IEssentialsDeviceInfoProvider>().IsUwpPlatform)
            {
                documentItems.ForEach(Add);
            }
            else
            {
                AddRange(documentItems);
            }

            return true;
        }

        /// <summary>
        /// Replace item in items collection
        /// </summary>
        /// <param name="index">Index of item for replacement</param>
        /// <param name="documentItem">New item</param>
        private void ReplaceItem(int index, TDocumentItem documentItem)
        {
            // The old item is read before SetItem so that the Replace notification can carry both
            // the old and the new value.
            var oldItem = this.ElementAt(index);

            SetItem(index, documentItem);

            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                System.Collections.Specialized.NotifyCollectionChangedAction.Replace, this.ElementAt(index), oldItem, index));
        }

        /// <summary>
        /// Replace item in items collection and recalculate all
        /// </summary>
        /// <param name="index">Index of item for replacement</param>
        /// <param name="documentItem">New item</param>
        /// <returns>Operation result</returns>
        public bool ReplaceItemSafely(int index, TDocumentItem documentItem)
        {
            var items = this.Select(i => i.ToSumOfAmounts()).ToList();
            // The projection keeps the collection order, so the index matches. An out-of-range
            // index throws here, before anything has changed.
            items[index] = documentItem.ToSumOfAmounts();
            try
            {
                CalculationHelper.CalculateDocumentAmounts(items);
            }
            catch (DocumentAmountsCalculationException)
            {
                return false;
            }

            ReplaceItem(index, documentItem);
            return true;
        }

        /// <summary>
        /// Remove item and recalculate all
        /// </summary>
        /// <param name="documentItem">item to remove</param>
        /// <returns>Operation result</returns>
        public bool RemoveSafely(TDocumentItem documentItem)
        {
            // The check runs on the items that would remain after removal. An empty remainder is
            // still passed to the calculation.
            var items = this.Except(documentItem.ToEnumerable()).Select(i => i.ToSumOfAmounts()).ToList();
            try
            {
                CalculationHelper.CalculateDocumentAmounts(items);
            }
            catch (DocumentAmountsCalculationException)
            {
                return false;
            }

            Remove(documentItem);
            return true;
        }

        /// <summary>
        /// Remove items and recalculate all
        /// </summary>
        /// <param name="documentItems">Items to remove</param>
        /// <returns>Operation result</returns>
        public bool RemoveRangeSafely(List<TDocumentItem> documentItems)
        {
            // The same rule applies as for a single removal: the items are removed only after the
            // remaining set has calculated successfully.
            var items = this.Except(documentItems).Select(i => i.ToSumOfAmounts()).ToList();
            try
            {
                CalculationHelper.CalculateDocumentAmounts(items);
            }
            catch (DocumentAmountsCalculationException)
            {
                return false;
            }

            RemoveRange(documentItems);
            return true;
        }
    }
}
