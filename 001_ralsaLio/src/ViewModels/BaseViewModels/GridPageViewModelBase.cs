/*
 * Shows a paged, grouped list for a grid page. Items come from EntityService in pages sized from
 * the visible height, are sorted and grouped through the abstract hooks, and are merged into
 * GroupedCollection on the main thread. Initialization, scroll requests, reloads and searches all
 * run through the private LoadItemsAsync overload. That overload lets one load run at a time,
 * cancels the previous load's token, and updates CurrentlyLoadedItemsCount, which is also the Skip
 * offset for the next page. Changing SearchFilter starts a 2-second debounced search that clears
 * the list and pages through SearchItemsAsync. AddNewEntity and RemoveFromGroupedCollection edit
 * single items in place and keep the count in step.
 */
using Velsara.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ralsaLio.Services;
using ralsaLio.Models;
using ralsaLio.Models.GridRowGroups;
using ralsaLio.Providers;
using ralsaLio.Utils;
using ralsaLio.Utils.Extensions;
using Prism.Commands;
using ralsaLio.Models.QueryParams;
using ralsaLio.Resources;
using Xamarin.Essentials;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public abstract class GridPageViewModelBase<TEntity, TEntityService, TQueryParams, TGroupedCollection> : ViewModelWithBusyFlagSupportBase
        where TEntity : EntityBase
        where TEntityService : GridServiceBase<TEntity, Database.ICompanyDatabase, TQueryParams>
        where TQueryParams : QueryParamsBase, new()
        where TGroupedCollection : GridRowGroupBase<TEntity>, new()
    {
        /// <summary>
        /// Allows one load at a time. A second load waits until the running load releases it in
        /// its finally block.
        /// </summary>
        private readonly Semaphore loadItemsSemaphore = new Semaphore(1, 1);
        /// <summary>
        /// Page size used until both CollectionViewHeight and ItemHeight have positive values.
        /// </summary>
        private const int InitialLoadCount = 100;

        /// <summary>
        /// Set when a load adds no items; it disables LoadItemsCommand until ReloadItems clears it.
        /// </summary>
        private bool noMoreItemsToLoad;
        /// <summary>
        /// Set in the finally of every load, even a failed one, so a later
        /// ExecuteInitializeViewModel does not load again.
        /// </summary>
        protected bool IsAfterFirstLoad = false;

        /// <summary>
        /// Token source shared by the running load and the pending search delay; it is replaced at
        /// each load start and each SearchFilter change, which cancels whatever held the old token.
        /// </summary>
        private CancellationTokenSource loadItemsCancellationTokenSource;
        /// <summary>
        /// Set from outside; AddNewEntity calls it with the added entity when the list already had
        /// groups.
        /// </summary>
        public Action<TEntity> ScrollToAction;

        private DelegateCommand<int?> loadItemsCommand;
        public DelegateCommand<int?> LoadItemsCommand => loadItemsCommand ?? (loadItemsCommand = new DelegateCommand<int?>(ExecuteLoadItems, CanExecuteLoadItems));

        public abstract string NoRecordsText { get; }
        public abstract bool IsGrouped { get; }
        private TEntityService entityService;
        /// <summary>
        /// Resolved from the container on first use and kept for the view model's lifetime.
        /// </summary>
        protected TEntityService EntityService => entityService ?? (entityService = ContainerProvider.Resolve<TEntityService>());

        public int ItemsToLoadCount
        {
            get
            {
                if (CollectionViewHeight <= 0 || ItemHeight <= 0)
                {
                    return InitialLoadCount;
                }

                // Loads six screens of rows: a 600-high view with 50-high items gives round(12) =
                // 12 visible rows, so a page of 72.
                return 6 * (int)Math.Round(CollectionViewHeight / ItemHeight);
            }
        }

        /// <summary>
        /// With the same example this is 72 / 3 = 24.
        /// </summary>
        public int RemainingItemsThreshold => ItemsToLoadCount / 3;

        private double collectionViewHeight;
        public double CollectionViewHeight
        {
            get => collectionViewHeight;
            set
            {
                // Zero or negative sizes are ignored, so ItemsToLoadCount never divides by a
                // non-positive height.
                if (collectionViewHeight.Equals(value) || value <= 0)
                {
                    return;
                }

                collectionViewHeight = value;
                RaisePropertyChanged(nameof(ItemsToLoadCount));
                RaisePropertyChanged(nameof(RemainingItemsThreshold));

                RaisePropertyChanged();
            }
        }

        private double itemHeight;
        public double ItemHeight
        {
            get => itemHeight;
            set
            {
                if (itemHeight.Equals(value) || value <= 0)
                {
                    return;
                }

                itemHeight = value;
                RaisePropertyChanged(nameof(ItemsToLoadCount));
                RaisePropertyChanged(nameof(RemainingItemsThreshold));

                RaisePropertyChanged();
            }
        }

        private bool isLoadingInProgress;
        private bool IsLoadingInProgress
        {
            get => isLoadingInProgress;

            set
            {
                if (isLoadingInProgress == value)
                {
                    return;
                }

                isLoadingInProgress = value;
                RaisePropertyChanged(nameof(IsLoadingInProgressTextVisible));
                RaisePropertyChanged(nameof(IsNoRecordsTextVisible));
                RaisePropertyChanged();
            }
        }

        private int currentlyLoadedItemsCount;
        private int CurrentlyLoadedItemsCount
        {
            get => currentlyLoadedItemsCount;

            set
            {
                if (currentlyLoadedItemsCount == value)
                {
                    return;
                }

                currentlyLoadedItemsCount = value;
                RaisePropertyChanged(nameof(IsLoadingInProgressTextVisible));
                RaisePropertyChanged(nameof(IsNoRecordsTextVisible));
                RaisePropertyChanged(nameof(IsItemListEmpty));
                RaisePropertyChanged();
            }
        }

        private RangeSupportObservableCollection<TGroupedCollection> groupedCollection;

        public RangeSupportObservableCollection<TGroupedCollection> GroupedCollection
        {
            get => groupedCollection ?? (groupedCollection = new RangeSupportObservableCollection<TGroupedCollection>());

            set
            {
                if (groupedCollection == value)
                {
                    return;
                }

                groupedCollection = value;
                RaisePropertyChanged();
            }
        }

        private string searchFilter;
        public string SearchFilter
        {
            get => searchFilter;

            set
            {
                if (searchFilter == value)
                {
                    return;
                }

                searchFilter = value;

                RaisePropertyChanged(nameof(SearchFilter));
                RunSearchingTask();
            }
        }

        /// <summary>
        /// Both empty-state texts depend on the count, so the loading text shows only for an empty
        /// list and the no-records text only after loading ends.
        /// </summary>
        public bool IsNoRecordsTextVisible => !IsLoadingInProgress && IsItemListEmpty;
        public bool IsLoadingInProgressTextVisible => IsLoadingInProgress && IsItemListEmpty;
        public bool IsItemListEmpty => CurrentlyLoadedItemsCount == 0;

        protected abstract IOrderedEnumerable<TEntity> SortItems(IEnumerable<TEntity> items);
        protected override async Task ExecuteInitializeViewModel()
        {
            await base.ExecuteInitializeViewModel();

            // A view model that has already loaded keeps its rows when it is initialized again.
            if (IsAfterFirstLoad)
            {
                return;
            }

            await LoadItemsAsync(ItemsToLoadCount);
        }

        private bool CanExecuteLoadItems(int? countToLoad)
        {
            // A null countToLoad fails the > 0 comparison, so null also disables the command.
            return !IsBusy
                && countToLoad > 0
                && !noMoreItemsToLoad
                && !IsLoadingInProgress;
        }

        private async void ExecuteLoadItems(int? countToLoad)
        {
            if (countToLoad == null)
            {
                return;
            }

            BusyMessage = Strings.LoadingData;

            // While a filter is active, scrolling pages through search results instead of plain
            // grid data.
            if (!SearchFilter.IsNullOrWhiteSpace())
            {
                await SearchItemsFromDatabaseAsync(true);
                return;
            }

            await LoadItemsAsync((int)countToLoad);
        }

        protected async void ReloadItems()
        {
            // Clears the end-of-data flag so that paging is enabled again after the reload.
            noMoreItemsToLoad = false;
            CurrentlyLoadedItemsCount = 0;

            ResetCollection();

            RaisePropertyChanged(nameof(RemainingItemsThreshold));

            await LoadItemsAsync(ItemsToLoadCount);
        }

        private void ResetCollection()
        {
            CurrentlyLoadedItemsCount = 0;
            RemoveAllItemsFromCollection();
        }

        protected virtual void RemoveAllItemsFromCollection()
        {
            // Only groups that hold items are removed; empty groups stay in the collection.
            GroupedCollection.RemoveWhere(x => x.Count > 0);
        }

        protected async Task LoadItemsAsync(int itemsCountToLoad)
        {
            if (itemsCountToLoad <= 0)
            {
                return;
            }

            try
            {
                // CurrentlyLoadedItemsCount is the Skip, so each page continues after the rows
                // already shown. The token is read when the lambda runs, after the private
                // overload has replaced the source.
                await LoadItemsAsync(() => EntityService.LoadGridDataAsync(SetupQueryParams(CurrentlyLoadedItemsCount, itemsCountToLoad), loadItemsCancellationTokenSource.Token));
            }
            finally
            {
                IsAfterFirstLoad = true;
            }
        }

        private async Task LoadItemsAsync(Func<Task<IEnumerable<TEntity>>> getItemsAsync)
        {
            // WaitOne blocks the calling thread, so it runs on a pool thread; the matching Release
            // is in the finally below.
            await Task.Run(() => loadItemsSemaphore.WaitOne());

            IsLoadingInProgress = true;
            // A fresh BusyActionCancellationTokenSource is cancelled in the finally, so a load
            // that ends within SetIsBusyDelayed's delay never shows the busy state.
            BusyActionCancellationTokenSource?.Cancel();
            BusyActionCancellationTokenSource = new CancellationTokenSource();

            loadItemsCancellationTokenSource?.Cancel();
            loadItemsCancellationTokenSource = new CancellationTokenSource();

            var newItemsCount = 0;

            try
            {
                SetIsBusyDelayed();

                var result = await getItemsAsync();

                newItemsCount = await ProcessLoadedItems(result);
            }
            catch (TaskCanceledException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                BusyActionCancellationTokenSource?.Cancel();
                IsBusy = false;

                // A cancelled or empty load adds 0 here and sets noMoreItemsToLoad.
                CurrentlyLoadedItemsCount += newItemsCount;
                noMoreItemsToLoad = newItemsCount == 0;

                IsLoadingInProgress = false;
                loadItemsSemaphore.Release();
            }
        }

        private async Task<int> ProcessLoadedItems(IEnumerable<TEntity> loadedItems)
        {
            if (loadedItems.Any())
            {
                var loadedItemsAfterAdditionalProcessing = await AfterItemsLoadedAdditionalProcessing(loadedItems);

                await AddLoadedItemsToGroupedCollection(loadedItemsAfterAdditionalProcessing);
            }

            // Returns the number of rows loaded, not the number left after
            // AfterItemsLoadedAdditionalProcessing, so the Skip offset follows the source rows.
            return loadedItems.Count();
        }

        protected virtual TQueryParams SetupQueryParams(int skip, int take)
        {
            var queryParams = new TQueryParams();

            queryParams.Skip = skip;
            queryParams.Take = take;

            return queryParams;
        }

        private async Task AddLoadedItemsToGroupedCollection(IEnumerable<TEntity> newItems)
        {
            var groupedItems = SortAndGroupItems(newItems);

            await AddGroupedItemsToGroupedCollection(groupedItems);
        }

        private IEnumerable<TGroupedCollection> SortAndGroupItems(IEnumerable<TEntity> newItems)
        {
            // GroupBy keeps first-appearance order, so sorting first yields groups and items in
            // sort order within this page.
            return SortItems(newItems).GroupBy(GetGroupTitle).Select(GetGroupedCollection);
        }
        protected abstract TGroupedCollection GetGroupedCollection(IGrouping<string, TEntity> grouping);
        protected abstract string GetGroupTitle(TEntity entity);

        private async Task AddGroupedItemsToGroupedCollection(IEnumerable<TGroupedCollection> groupedItems)
        {
            var newGroups = new List<TGroupedCollection>();

            // On a non-empty list, a group whose title already exists gets the new items appended;
            // only unmatched groups are added as new groups.
            if (!IsItemListEmpty)
            {
                foreach (var item in groupedItems)
                {
                    var foundGroup = GroupedCollection.FirstOrDefault(x => x.Title == item.Title);

                    if (foundGroup != null)
                    {
                        await MainThread.InvokeOnMainThreadAsync(() =>
                        {
                            if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.UWP)
                            {
                                item.ForEach(i => foundGroup.Add(i));

                                return;
                            }

                            foundGroup.AddRange(item);
                        });

                        continue;
                    }

                    newGroups.Add(item);
                }
            }
            else
            {
                newGroups.AddRange(groupedItems);
            }

            // New groups are appended at the end; on UWP they are added one at a time instead of
            // through AddRange.
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                if (Xamarin.Essentials.DeviceInfo.Platform == DevicePlatform.UWP)
                {
                    newGroups.ForEach(g => GroupedCollection.Add(g));

                    return;
                }

                GroupedCollection.AddRange(newGroups);
            });
        }

        protected virtual Task<IEnumerable<TEntity>> AfterItemsLoadedAdditionalProcessing(IEnumerable<TEntity> newItems)
        {
            return Task.FromResult(newItems);
        }

        protected override void SetIsBusyDelayed()
        {
            // Only an empty list shows the busy state, so loading more rows under a visible list
            // does not show it.
            if (IsItemListEmpty)
            {
                base.SetIsBusyDelayed();
            }
        }

        private void RunSearchingTask()
        {
            // Swapping the source cancels the previous pending delay and any load still using the
            // old token, so only the last change within 2 seconds starts a search. Because
            // LoadItemsAsync also replaces this source, a load that starts during the delay
            // cancels the pending search.
            Interlocked.Exchange(ref loadItemsCancellationTokenSource, new CancellationTokenSource())?.Cancel();

            // The continuation runs only if the delay finishes without cancellation, and it runs
            // on the captured synchronization context.
            Task.Delay(TimeSpan.FromMilliseconds(2000), loadItemsCancellationTokenSource.Token)
                .ContinueWith(async a => await ApplyFilterItemsAsync(), CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected async Task ApplyFilterItemsAsync()
        {
            // A blank filter leaves the current list unchanged.
            if (SearchFilter.IsNullOrWhiteSpace())
            {
                return;
            }

            ResetCollection();

            await SearchItemsFromDatabaseAsync();
        }

        private async Task SearchItemsFromDatabaseAsync(bool requestedByScrolling = false)
        {
            await LoadItemsAsync(() => EntityService.SearchItemsAsync(SetupSearchQueryParams(requestedByScrolling), loadItemsCancellationTokenSource.Token));
        }

        private SearchQueryParamsBase SetupSearchQueryParams(bool requestedByScrolling)
        {
            // A new search starts at row 0; a scroll request continues from the rows already
            // shown.
            return new SearchQueryParamsBase
            {
                Skip = requestedByScrolling ? CurrentlyLoadedItemsCount : 0,
                Take = ItemsToLoadCount,
                SearchedKeyword = SearchFilter.NormalizeForSearch()
            };
        }

        protected async Task AddNewEntity(TEntity entity)
        {
            if (entity == null)
            {
                return;
            }

            // Captured before the add, so the scroll action runs only if the list already had
            // groups.
            var canInvokeScrollToAction = GroupedCollection.Any();

            var groupTitle = GetGroupTitle(entity);

            var group = GroupedCollection.SingleOrDefault(i => i.Title == groupTitle);

            if (group == null)
            {
                group = new TGroupedCollection { Title = groupTitle };
                group.Add(entity);

                await AddNewGroupToGroupedCollection(group);
            }
            else
            {
                await AddEntityToGroup(group, entity);
            }

            CurrentlyLoadedItemsCount++;

            if (canInvokeScrollToAction)
            {
                ScrollToAction?.Invoke(entity);
            }
        }

        private async Task AddNewGroupToGroupedCollection(TGroupedCollection group)
        {
            if (IsItemListEmpty)
            {
                await MainThread.InvokeOnMainThreadAsync(() => GroupedCollection.AddRange(Velsara.Common.Util.Enumerables.Create(group)));
                return;
            }

            // The insert position is the number of groups whose title sorts before the new one,
            // ignoring case: with A and C present, B goes to index 1.
            var indexToInsert = GroupedCollection.Count(existingGroup => string.Compare(existingGroup.Title, @group.Title, StringComparison.CurrentCultureIgnoreCase) < 0);
            await MainThread.InvokeOnMainThreadAsync(() => GroupedCollection.Insert(indexToInsert, @group));
        }

        private async Task AddEntityToGroup(TGroupedCollection group, TEntity entity)
        {
            if (!@group.Any())
            {
                await MainThread.InvokeOnMainThreadAsync(() => @group.Add(entity));
                return;
            }

            // The default comparer returns false, so the count is 0 and the entity goes to the
            // front of the group; overrides return true for each existing entity that should come
            // before it.
            var indexToInsert = @group.Count(existingEntity => CompareExistingEntitiesInGroup(entity, existingEntity));
            await MainThread.InvokeOnMainThreadAsync(() => @group.Insert(indexToInsert, entity));
        }

        protected virtual bool CompareExistingEntitiesInGroup(TEntity entity, TEntity existingEntity)
        {
            return false;
        }

        protected async Task RemoveFromGroupedCollection(Guid id)
        {
            var itemRemoved = false;

            // Every group is searched for the id, and any group left empty is removed from
            // GroupedCollection.
            for (var index = 0; index < GroupedCollection.Count; index++)
            {
                var group = GroupedCollection[index];

                var foundItem = group.SingleOrDefault(x => x.Id == id);

                if (foundItem != null)
                {
                    await MainThread.InvokeOnMainThreadAsync(() => @group.Remove(foundItem));

                    itemRemoved = true;

                    if (@group.Count == 0)
                    {
                        await MainThread.InvokeOnMainThreadAsync(() => GroupedCollection.Remove(group));
                    }
                }
            }

            // An emptied collection sets the count to 0 directly; otherwise the count drops by
            // one.
            if (GroupedCollection.Count == 0)
            {
                ResetCollection();
            }
            else if (itemRemoved)
            {
                CurrentlyLoadedItemsCount--;
            }
        }

        protected TEntity FindEntityInGroupedCollection(Guid id)
        {
            foreach (var group in GroupedCollection)
            {
                // SingleOrDefault throws if one group holds two items with the same Id.
                var found = group.SingleOrDefault(x => x.Id.Equals(id));
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
