/*
 * Issue slip tab of the documents screen. It binds to IssueSlipListPage and reuses the shared
 * document list behaviour with issue slip rows, service, row groups and filter, adding only its
 * empty-list text.
 */
using ralsaLio.Models.Documents.IssueSlip;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Models.GridRowGroups;
using ralsaLio.Models.QueryParams;
using ralsaLio.Resources;
using ralsaLio.Services.Documents;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.Documents.Tabs;
using Prism.Navigation;

namespace ralsaLio.ViewModels.Documents.TabPages
{
    /// <summary>
    /// Page view model of issue slip list page.
    /// </summary>
    [BindViewModelToView(typeof(IssueSlipListPage))]
    public class IssueSlipListTabViewModel : DocumentListTabViewModelBase<IssueSlipGridRow, IssueSlipGridService, DocumentFilterQueryParams, IssueSlipGridRowGroup, IssueSlipFilter>
    {
        /// <summary>
        /// Shown when the filtered query returns no issue slips.
        /// </summary>
        public override string NoRecordsText => Strings.NoIssueSlipsAvailable;

        public IssueSlipListTabViewModel(INavigationService navigationService) : base(navigationService) {}
    }
}
