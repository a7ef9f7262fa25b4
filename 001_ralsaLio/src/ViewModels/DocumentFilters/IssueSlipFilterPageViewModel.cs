/*
 * Filter page for issue slips, built on DocumentFilterPageViewModelBase with the IssueSlip types;
 * its title uses the lower-cased issue slips name.
 */
using Prism.Navigation;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Resources;

namespace ralsaLio.ViewModels.DocumentFilters
{
    public class IssueSlipFilterPageViewModel : DocumentFilterPageViewModelBase<IssueSlip, IssueSlipItem, IssueSlipFilter>
    {
        public IssueSlipFilterPageViewModel(INavigationService navigationService) : base(navigationService)
        {
        }

        protected override string DocumentsTitleName => Strings.IssueSlips.ToLower();
    }
}
