/*
 * Sale voucher tab of the documents screen, which adds EET status tracking to the shared list
 * behaviour. On initialization it subscribes to SaleVoucherEetStatusesChangedEvent. For each
 * reported document, one that no longer meets the current filter's EET criteria is removed from
 * the grouped list. One that still meets them has its row's EetStatus updated in place, without a
 * reload.
 */
using ralsaLio.Events;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRowGroups;
using ralsaLio.Models.QueryParams;
using ralsaLio.Resources;
using ralsaLio.Services.Documents;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.Documents.Tabs;
using Prism.Events;
using Prism.Navigation;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ralsaLio.ViewModels.Documents.TabPages
{
    /// <summary>
    /// Page view model of sale voucher list page.
    /// </summary>
    [BindViewModelToView(typeof(SaleVoucherListPage))]
    public class SaleVoucherListTabViewModel : 
        DocumentListTabViewModelBase<SaleVoucherGridRow, SaleVoucherGridService, DocumentFilterQueryParams, SaleVoucherGridRowGroup, SaleVoucherFilter>
    {
        private SubscriptionToken saleVoucherEetStatusesChangedSubscriptionToken;

        public override string NoRecordsText => Strings.NoAvailableSaleVouchers;

        public SaleVoucherListTabViewModel(INavigationService navigationService) : base(navigationService) {}

        protected override Task ExecuteInitializeViewModel()
        {
            if (!EventSystem.IsSubscribed<SaleVoucherEetStatusesChangedEvent, List<Document>>(saleVoucherEetStatusesChangedSubscriptionToken))
                saleVoucherEetStatusesChangedSubscriptionToken =
                    EventSystem.Subscribe<SaleVoucherEetStatusesChangedEvent, List<Document>>(async (saleVouchers) => 
                        {
                            await OnSaleVoucherEetStatusChanged(saleVouchers);
                        });

            return base.ExecuteInitializeViewModel();
        }

        private async Task OnSaleVoucherEetStatusChanged(List<Document> saleVouchers)
        {
            // Without a filter there is nothing to compare against, so the whole batch is ignored.
            if (CurrentFilter == null)
                return;

            foreach (var saleVoucher in saleVouchers)
            {
                if (!CurrentFilter.MeetsDocumentEetFilterCriteria(saleVoucher))
                {
                    await RemoveFromGroupedCollection(saleVoucher.Id);
                    // A removed document needs no status update.
                    continue;
                }

                ActualizeSaleVoucherGridRowEetStatus(saleVoucher);
            }
        }

        private void ActualizeSaleVoucherGridRowEetStatus(Document saleVoucher)
        {
            var saleVoucherGridRow = FindEntityInGroupedCollection(saleVoucher.Id);
            // Documents that are not in the loaded groups are skipped.
            if (saleVoucherGridRow == null)
                return;

            // Only the row's status is changed; the groups are not rebuilt.
            saleVoucherGridRow.EetStatus = saleVoucher.EetStatus;
        }
    }
}
