/*
 * Reports toolbar with a filter button and a "print report" item. The print item navigates to
 * ReportPrintPage and passes SelectedPeriodType and SelectedOrderType as the "PeriodType" and
 * "OrderType" parameters. Callers set those two properties beforehand, and they are read when the
 * command executes. Busy state is set directly through IsViewModelBusy rather than published as an
 * event. While navigation runs, both the print and filter commands are disabled.
 */
using System.Collections.Generic;
using Prism.Commands;
using Prism.Navigation;
using ralsaLio.Api.Services;
using ralsaLio.Constants;
using ralsaLio.Models.DocumentFilters;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Resources;
using Xamarin.Forms;

namespace ralsaLio.Services.ActionToolbars
{
    public class ReportsActionToolbarProvider : ActionToolbarWithFilterProviderBase<ReportsFilter>, IReportsActionToolbarProvider
    {
        #region Props
        public override string FilterNavigationPageName => "ReportsFilterPage";

        public PeriodType SelectedPeriodType { get; set; }
        public DocumentOrderType SelectedOrderType { get; set; }

        #endregion

        #region Methods

        public override IList<ToolbarItem> GetSupportedToolbarItems()
		{
            return new List<ToolbarItem>
            {
                GetFilterToolbarItem(ToolbarItemOrder.Primary, 1),
                GetPrintReportsToolbarItem()
            };
        }

        /// <summary>
        /// The print item goes in the secondary menu with priority 3, after the primary filter
        /// button.
        /// </summary>
        ToolbarItem GetPrintReportsToolbarItem()
        {
            return new ToolbarItem
            {
                Text = Strings.ReportPrint,
                Order = ToolbarItemOrder.Secondary,
                Priority = 3,
                Command = OpenReportPrintPageCommand,
            };
        }

        #region Commands

        DelegateCommand openSalesPrintPage;

        DelegateCommand OpenReportPrintPageCommand => openSalesPrintPage ?? (openSalesPrintPage = new DelegateCommand(ExecuteOpenSalesPrintPageCommand, CanExecuteOpenReportPrintPageCommand));

        async void ExecuteOpenSalesPrintPageCommand()
        {
            // Setting busy re-evaluates can-execute on both commands, and the finally block
            // re-enables them even if navigation throws.
            IsViewModelBusy = true;

            try
            {
                var navigationParameters = new NavigationParameters
                {
                    { "PeriodType", SelectedPeriodType },
                    { "OrderType", SelectedOrderType }
                };

                await NavigationService.NavigateToAsync("ReportPrintPage", navigationParameters);
            }
            finally
            {
                IsViewModelBusy = false;
            }
        }

        /// <summary>
        /// Besides the busy check, the command also requires a user who is not read-only.
        /// </summary>
        bool CanExecuteOpenReportPrintPageCommand()
        {
            return !IsViewModelBusy
                   && !ContainerProvider.Resolve<IReadOnlyUserService>().IsReadOnlyUser;
        }

        #endregion

        #endregion
    }
}
