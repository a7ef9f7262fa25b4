/*
 * Holds the logic every report tab shares. Rows are fetched through IReportDataService for the
 * parent's CurrentFilter into GridRowEntityCollection. IGridRowGroupFactory then groups them on a
 * background task into GridItems. A filter change only sets PendingFilterChange: the reload runs
 * at once if the tab is visible, or else when the tab is next initialized, and it clears the flag
 * when done. A period type change or a removed document only regroups the cached rows without
 * reloading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Velsara.Common.Constants.Enums;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRowGroups;
using ralsaLio.Models.GridRowGroups.DataContainers;
using ralsaLio.Models.GridRowGroups.Factories;
using ralsaLio.Models.GridRows;
using ralsaLio.Models.GridRows.GridRowEntities;
using ralsaLio.Providers;
using ralsaLio.Services.Reports;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;

namespace ralsaLio.ViewModels.Reports.Tabs
{
    public abstract class ReportTabPageViewModelBase<TGridRowEntity, TGridRowGroupsDataCotainer>
        : ReadOnlyTabPageViewModelBase<ReportsPageViewModel>, IReportTabPageViewModel
        where TGridRowEntity : IReportGridRowEntity
        where TGridRowGroupsDataCotainer : GridRowGroupsDataContainerBase<TGridRowEntity>, new()
    {
        #region Feilds and properties

        /// <summary>
        /// True both before the first grouping, while GridItems is null, and when grouping produced
        /// no groups.
        /// </summary>
        public bool IsGridEmpty => GridItems is null || !GridItems.Any();

        public string EmptyGridText => ParentViewModel.CurrentFilter.IsDefault
            ? Resources.Strings.NoAvailableDocuments
            : Resources.Strings.NoAvailableFilteredDocuments;

        private List<TGridRowEntity> reportsCollections;

        /// <summary>
        /// Created on first read, then changed in place by loading and removal, so the list object
        /// stays the same.
        /// </summary>
        public List<TGridRowEntity> GridRowEntityCollection => reportsCollections ??= new List<TGridRowEntity>();

        private bool IsTabVisible { get; set; }

        private bool pendingFilterChange;

        private bool PendingFilterChange
        {
            get => pendingFilterChange;
            set
            {
                // An equal value returns early, so setting true while a reload is already pending
                // does not start another one.
                if (pendingFilterChange == value)
                    return;

                pendingFilterChange = value;
                RaisePropertyChanged();
            }
        }

        private RangeSupportObservableCollection<GridRowGroup> gridItems;

        public RangeSupportObservableCollection<GridRowGroup> GridItems
        {
            get => gridItems;
            set
            {
                gridItems = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsGridEmpty));
            }
        }

        #endregion

        #region Constructors

        protected ReportTabPageViewModelBase(ReportsPageViewModel parentViewModel)
            : base(parentViewModel)
        {
            // Starts as true so the first ExecuteInitializeViewModel loads data; the tab is not
            // visible yet, so OnPropertyChanged does not load here.
            PendingFilterChange = true;
        }

        #endregion

        public async Task RemoveEntitiesFromGridRowEntityCollection(Guid entityDocumentId)
        {
            // RemoveAll returns the number of removed rows, and zero leaves the grid alone. For
            // example, removing a document with three item rows returns 3 and triggers a regroup.
            if (GridRowEntityCollection.RemoveAll(entity => entity.DocumentId == entityDocumentId) <= 0)
                return;

            using (DoWithBusyAction())
                await InitializeGrid();
        }

        private async Task LoadData()
        {
            // Cleared first, so the loaded records replace the old rows instead of being added to
            // them.
            GridRowEntityCollection.Clear();

            var loadedRecords =
                await ContainerProvider.Resolve<IReportDataService<TGridRowEntity>>()
                                       .LoadData(ParentViewModel.CurrentFilter);

            GridRowEntityCollection.AddRange(loadedRecords);
        }

        /// <summary>
        /// Virtual so a tab can put more settings into the container, as the items tab does with
        /// the order type.
        /// </summary>
        protected virtual TGridRowGroupsDataCotainer GetGridRowGroupsDataCotainer()
            => new TGridRowGroupsDataCotainer
                {
                    GridRowEntities = GridRowEntityCollection,
                    PeriodType = ParentViewModel.SelectedPeriodType
                };

        /// <summary>
        /// The grouping runs on a thread-pool task; assigning GridItems also raises IsGridEmpty.
        /// </summary>
        protected Task InitializeGrid()
            => Task.Run(() => { GridItems = GetGridRows(GetGridRowGroupsDataCotainer()); });

        protected RangeSupportObservableCollection<GridRowGroup> GetGridRows(
            TGridRowGroupsDataCotainer gridRowGroupsDataCotainer)
            => new RangeSupportObservableCollection<GridRowGroup>(
                ContainerProvider
                    .Resolve<IGridRowGroupFactory<TGridRowEntity, TGridRowGroupsDataCotainer>>()
                    .GetGridRowGroups(gridRowGroupsDataCotainer));

        protected override async void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            // Reloads at once only when the flag turned true while the tab is visible; a hidden
            // tab waits for ExecuteInitializeViewModel.
            if (args.PropertyName == nameof(PendingFilterChange) && PendingFilterChange && IsTabVisible)
                await LoadDataAndInitializeGrid();
        }

        public override async void OnParentPropertyChanged(string propertyName)
        {
            base.OnParentPropertyChanged(propertyName);

            if (propertyName == nameof(ParentViewModel.SelectedPeriodType))
            {
                // With no rows cached there is nothing to regroup by the new period type.
                if (!GridRowEntityCollection.Any())
                    return;

                using (DoWithBusyAction())
                    await InitializeGrid();
            }
            else if (propertyName == nameof(ParentViewModel.CurrentFilter))
            {
                // The reload itself is left to the flag. The empty text is refreshed because it
                // depends on whether the filter is the default one.
                PendingFilterChange = true;
                RaisePropertyChanged(nameof(EmptyGridText));
            }
        }

        private async Task LoadDataAndInitializeGrid()
        {
            using (DoWithBusyAction())
            {
                await LoadData();
                await InitializeGrid();

                // Cleared only after both steps have finished.
                PendingFilterChange = false;
            }
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // A ReportsFilter passed as "UserFilter" replaces the parent's CurrentFilter.
            if (parameters.ContainsKey("UserFilter"))
                ParentViewModel.CurrentFilter = parameters.GetValue<ReportsFilter>("UserFilter");
        }

        protected override async Task ExecuteInitializeViewModel()
        {
            // Marked visible before the check, so filter changes while the tab is shown reload at
            // once.
            IsTabVisible = true;

            if (PendingFilterChange)
                await LoadDataAndInitializeGrid();

            await base.ExecuteInitializeViewModel();
        }

        protected override Task ExecuteFinalizeViewModel()
        {
            // Once hidden, later filter changes only mark a pending reload.
            IsTabVisible = false;
            return base.ExecuteFinalizeViewModel();
        }
    }
}
