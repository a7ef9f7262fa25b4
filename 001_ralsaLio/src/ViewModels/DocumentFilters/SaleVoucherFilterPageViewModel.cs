/*
 * Filter page for sale vouchers, built on DocumentFilterPageViewModelBase with the Document types;
 * its title uses the lower-cased sale vouchers name.
 */
using Prism.Navigation;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Documents.SaleVoucher;
using ralsaLio.Resources;

namespace ralsaLio.ViewModels.DocumentFilters
{
    public class SaleVoucherFilterPageViewModel : DocumentFilterPageViewModelBase<Document, DocumentItem, SaleVoucherFilter>
    {
        public SaleVoucherFilterPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        protected override string DocumentsTitleName => Strings.SaleVouchers.ToLower();
    }
}
