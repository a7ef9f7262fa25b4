/*
 * Describes the difference between two collections as added, updated and removed items. The new
 * and original item types may differ, and a helper converts the two-type form into the single-type
 * form.
 */
using System.Collections.Generic;

namespace Velsara.Common.Util
{
    public static class EnumerableChanges
    {
        public static EnumerableChanges<TItem> ConvertToChangesWithIdenticalItemType<TItem>(
            EnumerableChanges<TItem, TItem> changes)
        {
            // The same list objects are reused rather than copied, so the result shares its lists
            // with the input.
            return new EnumerableChanges<TItem>
            {
                NewItems = changes.NewItems,
                UpdatedItems = changes.UpdatedItems,
                RemovedItems = changes.RemovedItems,
            };
        }
    }

    public class EnumerableChanges<TItem> : EnumerableChanges<TItem, TItem>
    {
    }

    public class EnumerableChanges<TNew, TOriginal>
    {
        /// <summary>
        /// Starting with empty lists means a fresh instance never exposes null collections; only
        /// the setters can set them to null.
        /// </summary>
        public EnumerableChanges()
        {
            NewItems = new List<TNew>();
            UpdatedItems = new List<UpdatedEnumerableItem<TNew, TOriginal>>();
            RemovedItems = new List<TOriginal>();
        }

        public List<TNew> NewItems { get; set; }

        public List<UpdatedEnumerableItem<TNew, TOriginal>> UpdatedItems { get; set; }

        public List<TOriginal> RemovedItems { get; set; }
    }
}
