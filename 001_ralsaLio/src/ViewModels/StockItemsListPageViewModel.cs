/*
 * View model for a grouped, paged grid of stock items, built on GridPageViewModelBase. Each load's
 * query carries the selected selling price. Items are sorted by normalized name, ignoring case,
 * and grouped by its lowercase first letter. After a load, reserved quantities from delayed
 * documents are copied onto matching items on the main thread. Changing the selected selling price
 * reloads the grid, and picking an item opens its detail page. Repositories, selling prices and
 * reserved quantities are resolved on first access and then kept in fields.
 */
using ralsaLio.Models;
using ralsaLio.Models.GridRowGroups;
using ralsaLio.Models.QueryParams;
using ralsaLio.Repositories;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.ViewModels.BaseViewModels;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velsara.Common.Extensions;
using Unity;
using Unity.Resolution;
using Xamarin.Essentials;

namespace ralsaLio.ViewModels
{
    public class StockItemsListPageViewModel : GridPageViewModelBase<StockItemSimple, StockItemService, StockItemSimpleLoadQueryParams, StockItemGridRowGroup>
    {
        #region Private fields

        /// <summary>
        /// Created on first read of ShowStockItemDetailCommand and reused after that.
        /// </summary>
        DelegateCommand<StockItemSimple> showStockItemDetailCommand;

        protected readonly INavigationService NavigationService;

        SellingPriceRepository sellingPriceRepository;
        DelayedDocumentRepository delayedDocumentRepository;
        IEnumerable<SellingPrice> sellingPrices;
        Guid? selectedSellingPriceId;
        /// <summary>
        /// Reserved quantities keyed by stock item Id. The dictionary is filled once on first use,
        /// and this class never refreshes it.
        /// </summary>
        Dictionary<Guid, decimal> reservedQuantitiesByGuidDictionary;

        #endregion

        #region Commands

        public DelegateCommand<StockItemSimple> ShowStockItemDetailCommand => showStockItemDetailCommand
            ?? (showStockItemDetailCommand = new DelegateCommand<StockItemSimple>(ShowStockItemDetail));

        #endregion

        #region Properties

        public override string NoRecordsText => Strings.NoAvailableStockItems;

        public override bool IsGrouped => true;

        SellingPriceRepository SellingPriceRepository => sellingPriceRepository
            ?? (sellingPriceRepository = Providers.ContainerProvider.Resolve<SellingPriceRepository>());

        DelayedDocumentRepository DelayedDocumentRepository => delayedDocumentRepository
            ?? (delayedDocumentRepository = Providers.ContainerProvider.Resolve<DelayedDocumentRepository>());

        /// <summary>
        /// Queried once and cached. CanShowSellingPriceToolbar is false when the list is empty.
        /// </summary>
        public IEnumerable<SellingPrice> SellingPrices => sellingPrices
            ?? (sellingPrices = SellingPriceRepository.GetValidAndInCzCurrencyOrdered());

        public bool CanShowSellingPriceToolbar => SellingPrices.Any();
        
        public Guid? SelectedSellingPriceId
        {
            get
            {
                // The service is consulted only while the field is null. A null result is not
                // stored, so every read asks the service again until a value is set.
                return selectedSellingPriceId ?? (selectedSellingPriceId = Providers.ContainerProvider.Container.Resolve<SellingPriceService>().GetSelectedSellingPriceId());
            }
            set
            {
                // The comparison goes through the getter, so the first set can trigger the service
                // lookup. Assigning the current value neither reloads nor raises a change.
                if (SelectedSellingPriceId == value)
                {
                    return;
                }

                selectedSellingPriceId = value;

                // The reload is started before change listeners are notified.
                ReloadItems();

                RaisePropertyChanged();
            }
        }

        public Dictionary<Guid, decimal> ReservedQuantitiesByGuidDictionary
            => reservedQuantitiesByGuidDictionary ?? (reservedQuantitiesByGuidDictionary = DelayedDocumentRepository.GetAllDelayedDocumentItemsQuantities());

        #endregion

        public StockItemsListPageViewModel(
            INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        protected override StockItemSimpleLoadQueryParams SetupQueryParams(int skip, int take)
        {
            var loadQueryParams = base.SetupQueryParams(skip, take);

            // Null when no selling price is selected.
            loadQueryParams.SellingPriceGuid = SelectedSellingPriceId;

            return loadQueryParams;
        }

        /// <summary>
        /// Items with an empty or whitespace normalized name fall into a group keyed by the empty
        /// string.
        /// </summary>
        protected override string GetGroupTitle(StockItemSimple entity)
            => entity.NameNormalized.IsNullOrWhiteSpace() ? string.Empty : entity.NameNormalized.Substring(0, 1).ToLower();

        /// <summary>
        /// The grouping key, such as "a" or the empty string, becomes the group's title.
        /// </summary>
        protected override StockItemGridRowGroup GetGroupedCollection(IGrouping<string, StockItemSimple> grouping)
            => new StockItemGridRowGroup(grouping.Key, grouping);

        /// <summary>
        /// Case-insensitive ordering in the current culture, so "apple" comes before "Banana".
        /// </summary>
        protected override IOrderedEnumerable<StockItemSimple> SortItems(IEnumerable<StockItemSimple> items)
            => items.OrderBy(i => i.NameNormalized, StringComparer.CurrentCultureIgnoreCase);

        protected override async Task<IEnumerable<StockItemSimple>> AfterItemsLoadedAdditionalProcessing(IEnumerable<StockItemSimple> newItems)
        {
            // Nothing is reserved, so the items are returned unchanged and never enumerated.
            if (ReservedQuantitiesByGuidDictionary.Count == 0)
            {
                return newItems;
            }

            // The sequence is materialized so the list that is returned holds the same objects
            // that receive the reserved quantity.
            var groupItems = newItems.ToList();

            foreach (var stockItemSimple in groupItems.Where(x => ReservedQuantitiesByGuidDictionary.ContainsKey(x.Id)))
            {
                // This lookup always succeeds because the loop filters on ContainsKey.
                ReservedQuantitiesByGuidDictionary.TryGetValue(stockItemSimple.Id, out var reservedQuantity);

                //UI thread pro doplneni rezervovaného množství, aby se kontrola na 0 úplně nerozbila
                await MainThread.InvokeOnMainThreadAsync(() => stockItemSimple.ReservedQuantity = reservedQuantity);
            }

            return groupItems;
        }

        async void ShowStockItemDetail(StockItemSimple stockItem)
        {
            // The item's Id goes under "StockItem". SellingPriceId may be null.
            var parameters = new NavigationParameters()
            {
                { "StockItem", stockItem.Id },
				{ "SellingPriceId", SelectedSellingPriceId }
            };

            await NavigationService.NavigateAsync("StockItemDetailPage", parameters);
        }
    }
}
