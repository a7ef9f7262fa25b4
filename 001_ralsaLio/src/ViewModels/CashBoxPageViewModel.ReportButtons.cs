/*
 * Builds the report command buttons for the cash box page and keeps their visibility in step with
 * the user's read-only mode and the device platform. InitializeReportButtons fills
 * AllReportButtons, queues UpdateReportButtons on the main thread and subscribes to user-mode
 * changes, which queue the same update again. RefreshDataAsync wraps a data reload in the busy
 * flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using ralsaLio.AppProperties;
using ralsaLio.Enums;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Models;
using ralsaLio.Models.Enums;
using ralsaLio.Models.Helpers;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.Services.Documents;
using ralsaLio.Services.Printer;
using ralsaLio.Services.Search;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Helpers;
using ralsaLio.ViewModels.Interfaces;
using Prism.AppModel;
using Velsara.Print.Enums;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ralsaLio.ViewModels
{
    public partial class CashBoxPageViewModel : ViewModelBase, IDirtyFlagSupport, ILicenceProtectedViewModel, IClearInstance, IViewModelWithNavigationService
    {
        public CashBoxPageViewModel()
        {
            // init commands for page or dialog
            InitializeCommands();

            BadgeVisibilitySwitches.BadgeIsVisibleWhenDelayedItems();

            Settings = CompanyCacheProvider.Settings;
        }

        #region ReportButtons for readonlyUser

        private void InitializeReportButtons()
        {
            // While AllReportButtons is null, any queued UpdateReportButtons does nothing until
            // the new collection is assigned below.
            AllReportButtons = null;

            // The IsVisible values set here are only starting values; the update queued below
            // overwrites every entry from the read-only flag and the platform.
            var commands = new List<ReportVisibilityLogic>()
            {
                new ReportVisibilityLogic() { Command = GetLastReportCommand, IsVisible = false },
                new ReportVisibilityLogic() { Command = GetPeriodReportCommand, IsVisible = !DeviceInfo.Platform.Equals(DevicePlatform.iOS) },
                new ReportVisibilityLogic() { Command = GetPeriodReportIosCommand, IsVisible = DeviceInfo.Platform.Equals(DevicePlatform.iOS) },
                new ReportVisibilityLogic() { Command = EmailCashBoxCommand, IsVisible = true },
                new ReportVisibilityLogic() { Command = CashInCommand, IsVisible = false },
                new ReportVisibilityLogic() { Command = CashOutCommand, IsVisible = false },
                new ReportVisibilityLogic() { Command = ShowSaleStatisticsCommand, IsVisible = false }
            };
            AllReportButtons = new ObservableCollection<ReportVisibilityLogic>(commands);
            // Queued to the main thread, so the change to the bound items' IsVisible happens
            // there; until it runs, the starting values above stay in effect.
            schedulerService.BeginOnMainThread(() => UpdateReportButtons());


            weakEa.Subscribe<UserModeChangedEventArgs>(OnUserModeChanged);
        }

        private void OnUserModeChanged(UserModeChangedEventArgs obj)
        {
            // The same update as at start-up is queued to the main thread, so every mode change
            // recomputes all buttons.
            schedulerService.BeginOnMainThread(() => UpdateReportButtons());
        }

        /// <summary>
        /// Every report button gets the same visibility: shown only for a read-only user, hidden
        /// otherwise; the period report buttons are further limited to their own platform.
        /// </summary>
        private void UpdateReportButtons()
        {
            var readOnly = readOnlyUserService.IsReadOnlyUser;

            // Null before InitializeReportButtons has assigned the collection, in which case an
            // update changes nothing.
            if (AllReportButtons != null)
            {
                var isIos = DeviceInfo.Platform.Equals(DevicePlatform.iOS);
                // Example: for a read-only user on iOS, GetPeriodReportCommand gets false because
                // its platform term fails, and GetPeriodReportIosCommand gets true; on another
                // platform the two swap; for a user who is not read-only every entry gets false.
                foreach (var command in AllReportButtons)
                    command.IsVisible = readOnly
                        && (!ReferenceEquals(command.Command, GetPeriodReportCommand) || !isIos)
                        && (!ReferenceEquals(command.Command, GetPeriodReportIosCommand) || isIos);
            }
        }

        #endregion ReportButtons for readonlyUser
        public async Task RefreshDataAsync()
        {
            // IsBusy is raised for the whole awaited reload and cleared only after it completes.
            IsBusy = true;

            await CheckNoneFilterAndLoadData();

            IsBusy = false;
        }
    }
}
