/*
 * Adds a command that closes the active company unit and navigates to the unit selection page. The
 * command is disabled while IsBusy is true and wraps its work in DoWithBusyAction and TryExecute,
 * so errors end in a dialog. Settings is read from CompanyCacheProvider on each navigation to the
 * page, and its SyncType chooses which ICompanyUnitShutter closes the unit.
 */
using ralsaLio.Constants;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Utils;
using Prism.Commands;
using Prism.Navigation;
using ralsaLio.Models;

namespace ralsaLio.ViewModels.BaseViewModels
{
    public abstract class ViewModelWithChangeCompanyUnitSupportBase : ViewModelWithBusyFlagSupportBase
    {
        protected readonly INavigationService NavigationService;

        private Settings settings;
        protected Settings Settings
        {
            get => settings;
            set
            {
                settings = value;
                // Raises a change on every assignment, even when the value is the same.
                RaisePropertyChanged();
            }
        }

        protected ViewModelWithChangeCompanyUnitSupportBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        private DelegateCommand openCompanyUnitSelectionCommand;
        /// <summary>
        /// ObservesProperty re-evaluates CanExecute each time IsBusy changes.
        /// </summary>
        public DelegateCommand OpenCompanyUnitSelectionCommand => openCompanyUnitSelectionCommand ?? (openCompanyUnitSelectionCommand = new DelegateCommand(ExecuteOpenCompanyUnitSelectionCommand, CanExecuteOpenCompanyUnitSelectionCommand).ObservesProperty(() => IsBusy));

        /// <summary>
        /// Resolved on every read; this property raises no change notification of its own.
        /// </summary>
        public string CompanyUnitName => ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.NameAndCashBoxName;

        private async void ExecuteOpenCompanyUnitSelectionCommand()
        {
            using (DoWithBusyAction())
            {
                await TryExecute(async () =>
                {
                    // The active unit is closed before navigating; if closing throws, the
                    // navigation is skipped and the error dialog is shown.
                    await ContainerProvider.Resolve<ICompanyUnitShutter>(Settings.SyncType).CloseActiveCompanyUnit();
                    // The absolute path replaces the navigation stack instead of pushing onto it.
                    await NavigationService.NavigateToAsync("/RootPage/NavigationMenu/CompanyUnitSelectionPage");
                }); 
            }
        }

        private bool CanExecuteOpenCompanyUnitSelectionCommand()
        {
            return !IsBusy;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Settings is taken from the cache again on each navigation to the page.
            Settings = CompanyCacheProvider.Settings;
        }
    }
}
