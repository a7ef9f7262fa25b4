/*
 * Locks the app behind a PIN. Each arrival on the page marks the settings as locked and saves
 * them. A matching PIN clears the flag, saves again and resets navigation to the cash box page,
 * while a wrong PIN only shows a notification. The check command re-evaluates whenever IsBusy or
 * Settings change.
 */
using System;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Services;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Helpers;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;

namespace ralsaLio.ViewModels
{
    public class LockPageViewModel : ViewModelWithChangeCompanyUnitSupportBase
    {
        public string Pin { get; set; }

        public LockPageViewModel(INavigationService navigationService)
            : base(navigationService)
        {
        }

        public bool IsPinFocused => true;

        #region Commands

        private DelegateCommand checkPinCommand;
        /// <summary>
        /// ObservesProperty refreshes CanExecute when IsBusy or Settings change, so the button
        /// follows the busy state and the loading of settings.
        /// </summary>
        public DelegateCommand CheckPinCommand => checkPinCommand ?? (checkPinCommand = new DelegateCommand(ExecuteCheckPinCommand, CanExecuteCheckPinCommand)
                                                                            .ObservesProperty(() => IsBusy)
                                                                            .ObservesProperty(() => Settings));

        private async void ExecuteCheckPinCommand()
        {
            using (DoWithBusyAction())
            {
                await TryExecute(async () =>
                {
                    // A missing stored PIN is compared as empty; the CanExecute condition allows
                    // that when only IsCheckPinAtStartup is set.
                    if ((Settings.Pin ?? string.Empty).Equals(Pin ?? string.Empty))
                    {
                        SetCompanyUnitLockStatus(false);
                        // A URI starting with "/" replaces the whole Prism navigation stack, so
                        // going back cannot return to the lock page.
                        await NavigationService.NavigateToAsync("/RootPage/NavigationMenu/CashBoxPage");
                    }
                    else
                    {
                        DependencyService.Get<IDialogService>().ShowNotification(Resources.Strings.WrongPinWarning);
                    }
                });
            }
        }

        /// <summary>
        /// Requires loaded settings and either a stored PIN or IsCheckPinAtStartup. With neither,
        /// the check button stays disabled.
        /// </summary>
        private bool CanExecuteCheckPinCommand() => !IsBusy && Settings != null && (Settings.IsCheckPinAtStartup || !string.IsNullOrEmpty(Settings.Pin));

        #endregion

        #region Functions

        /// <summary>
        /// Writes to the repository only when the flag actually changes, so locking again on a
        /// later arrival does no extra update.
        /// </summary>
        private void SetCompanyUnitLockStatus(bool isLocked)
        {
            if (Settings.IsApplicationLocked != isLocked)
            {
                Settings.IsApplicationLocked = isLocked;
                ContainerProvider.Resolve<SettingsRepository>().Update(Settings);
            }
        }

        #endregion

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // The stored settings keep the locked flag until a matching PIN clears it in
            // ExecuteCheckPinCommand.
            SetCompanyUnitLockStatus(true);
        }
    }
}
