/*
 * Makes a filter that keeps the defaults for everything except the sync states, and shows only one
 * group of those states. CreateFilterWithoutSyncStatuses initializes a new filter, clears all four
 * sync flags, and then the public method turns one flag back on.
 */
namespace ralsaLio.Models.DocumentFilters
{
    /// <summary>
    /// Default filters narrowed to one group of synchronization states, for links that open a
    /// document list showing only that group.
    /// </summary>
    public class PredefinedDocumentFilters
    {
        public TFilter GetSynchronizedWithWarningFilter<TFilter>()
            where TFilter : DocumentFilterBase, new()
        {
            var filter = CreateFilterWithoutSyncStatuses<TFilter>();
            filter.SynchronizedWithWarning = true;
            return filter;
        }

        public TFilter GetErrorAndNotSynchronizedFilter<TFilter>()
            where TFilter : DocumentFilterBase, new()
        {
            var filter = CreateFilterWithoutSyncStatuses<TFilter>();
            // This flag alone puts both Error and NotSynchronized into the PhSyncStatus IN list.
            filter.ErrorAndNotSynchronized = true;
            return filter;
        }

        private TFilter CreateFilterWithoutSyncStatuses<TFilter>()
            where TFilter : DocumentFilterBase, new()
        {
            var filter = new TFilter();
            // Initialize turns all four sync flags on, so they are cleared after it. Other
            // defaults, such as the kinds or the EET flags of derived filters, stay on.
            filter.Initialize();
            filter.Synchronized = false;
            filter.SynchronizedAndConfirmed = false;
            filter.SynchronizedWithWarning = false;
            filter.ErrorAndNotSynchronized = false;
            return filter;
        }
    }
}
