/*
 * Holds single shared event-argument instances for Count, indexer and reset notifications, so code
 * raising collection changes can reuse them instead of allocating each time.
 */
using System.ComponentModel;
using System.Collections.Specialized;

namespace ralsaLio.Utils
{
    internal static class EventArgsCache
    {
        internal static readonly PropertyChangedEventArgs CountPropertyChanged = new PropertyChangedEventArgs("Count");
        internal static readonly PropertyChangedEventArgs IndexerPropertyChanged = new PropertyChangedEventArgs("Item[]");
        internal static readonly NotifyCollectionChangedEventArgs ResetCollectionChanged = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
    }
}
