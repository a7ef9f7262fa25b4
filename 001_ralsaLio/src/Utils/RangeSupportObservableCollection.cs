using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace ralsaLio.Utils
{
    /// <summary>
    /// Observable collection that adds a range of items with a single Add notification. When
    /// DoNotAllowDuplicates is on, items the Comparer finds already present are not added, one by
    /// one or in a range.
    /// </summary>
    public class RangeSupportObservableCollection<T> : ObservableCollection<T>
    {
        public virtual bool DoNotAllowDuplicates => false;

        public virtual IEqualityComparer<T> Comparer => EqualityComparer<T>.Default;

        public RangeSupportObservableCollection()
        {
        }

        public RangeSupportObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Appends the items and raises one Add notification that carries all of them. Nothing is
        /// raised when no item was added.
        /// </summary>
        public void AddRange(IEnumerable<T> collection)
        {
            CheckReentrancy();

            var comparer = Comparer;
            var startIndex = Count;
            var addedItems = new List<T>();
            foreach (var item in collection)
            {
                if (DoNotAllowDuplicates && Items.Contains(item, comparer))
                    continue;

                Items.Add(item);
                addedItems.Add(item);
            }

            if (addedItems.Count == 0)
                return;

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, addedItems, startIndex));
        }

        /// <summary>
        /// Removes the items and raises one Reset notification, because the removed items need not
        /// lie next to each other.
        /// </summary>
        public void RemoveRange(IEnumerable<T> collection)
        {
            CheckReentrancy();

            var isRemoved = false;
            foreach (var item in collection.ToList())
            {
                isRemoved |= Items.Remove(item);
            }

            if (!isRemoved)
                return;

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void InsertItem(int index, T item)
        {
            if (DoNotAllowDuplicates && Items.Contains(item, Comparer))
                return;

            base.InsertItem(index, item);
        }
    }
}
