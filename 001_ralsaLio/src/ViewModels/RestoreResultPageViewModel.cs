/*
 * Shows the outcome of a restore. OnNavigatedTo copies a result text and three not-restored flags
 * from the navigation parameters into bindable properties. The page can go back, or open
 * SettingsPage with the command's SettingsInvalidValue under the SettingsNotRestored key, while
 * IsBusy blocks a second settings navigation during one in progress.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System.ComponentModel;
using ralsaLio.Constants;
using ralsaLio.Navigation;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Interfaces;

namespace ralsaLio.ViewModels
{
    public class RestoreResultPageViewModel: BindableBase, INavigatedAware, IBusyFlagSupport, IViewModelWithNavigationService
    {
        public INavigationService NavigationService { get; }
        
        private string restoreResult;
        public string RestoreResult
        {
            get =>restoreResult;
            set
            {
                if (restoreResult != value)
                {
                    restoreResult = value;
                    RaisePropertyChanged(nameof(RestoreResult));
                }
            }
        }

        private bool mServerCredentialsNotRestored;
        public bool MServerCredentialsNotRestored
        {
            get => mServerCredentialsNotRestored;
            set
            {
                if (mServerCredentialsNotRestored != value)
                {
                    mServerCredentialsNotRestored = value;
                    RaisePropertyChanged(nameof(MServerCredentialsNotRestored));
                }
            }
        }

        private bool backupPassNotRestored;
        public bool BackupPassNotRestored
        {
            get => backupPassNotRestored;
            set
            {
                if (backupPassNotRestored != value)
                {
                    backupPassNotRestored = value;
                    RaisePropertyChanged(nameof(BackupPassNotRestored));
                    RaisePropertyChanged(nameof(IsBackupPassSettingsLinkVisible));
                }
            }
        }
        /// <summary>
        /// The link is shown only when the backup password was not restored and the cached settings
        /// secure either administration or backup creation. The cache is read on each get, but a
        /// change is announced only when BackupPassNotRestored changes.
        /// </summary>
        public bool IsBackupPassSettingsLinkVisible => BackupPassNotRestored && (CompanyCacheProvider.Settings.AdministrationSecured || CompanyCacheProvider.Settings.CreateBackupSecured);

        private bool packagePassNotRestored;
        public bool PackagePassNotRestored
        {
            get => packagePassNotRestored;
            set
            {
                if (packagePassNotRestored != value)
                {
                    packagePassNotRestored = value;
                    RaisePropertyChanged(nameof(PackagePassNotRestored));
                }
            }
        }
        
        private bool isBusy;
        /// <summary>
        /// The settings command observes IsBusy, so it is disabled while a navigation to the
        /// settings page is in flight.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    RaisePropertyChanged(nameof(IsBusy));
                }
            }
        }

        public RestoreResultPageViewModel(INavigationService navigationService)
        {
            NavigationService = navigationService;
            
            // ClosePageCommand has no CanExecute, so it stays enabled even while busy.
            ClosePageCommand = new DelegateCommand(ExecuteClosePageCommand);
            NavigateToSettingsPageCommand = new DelegateCommand<SettingsInvalidValue?>(ExecuteNavigateToSettingsPageCommand, CanExecuteNavigateToSettingsPage)
                .ObservesProperty(() => IsBusy);
        }
        
        #region IClosePageCommandSupport
            public DelegateCommand ClosePageCommand { get; set; }
            async void ExecuteClosePageCommand()
            {
                await NavigationService.NavigateBackAsync();
            }
        #endregion

        public DelegateCommand<SettingsInvalidValue?> NavigateToSettingsPageCommand { get; set; }
        /// <summary>
        /// Being async void, the method resets IsBusy in finally whether the navigation completes
        /// or throws.
        /// </summary>
        async void ExecuteNavigateToSettingsPageCommand(SettingsInvalidValue? settingsInvalidValue)
        {
            IsBusy = true;
            try
            {
                // GetValueOrDefault turns a null command parameter into the enum's default value,
                // so SettingsPage always receives a non-null SettingsInvalidValue.
                NavigationParameters pars = new NavigationParameters {{"SettingsNotRestored", settingsInvalidValue.GetValueOrDefault()}};
                await NavigationService.NavigateToAsync("SettingsPage", pars);
            }
            finally { IsBusy = false; }
        }
        bool CanExecuteNavigateToSettingsPage(SettingsInvalidValue? settingsInvalidValue) => !IsBusy;

        public void OnNavigatedFrom(INavigationParameters parameters) { }

        /// <summary>
        /// Each key is optional: a missing key leaves the earlier value, and a present value is
        /// cast directly to string or bool. Setting BackupPassNotRestored also refreshes the
        /// visibility of the settings link.
        /// </summary>
        public void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.ContainsKey(nameof(RestoreResult)))
            {
                RestoreResult = (string) parameters[nameof(RestoreResult)];
            }
            
            if (parameters.ContainsKey(nameof(MServerCredentialsNotRestored)))
            {
                MServerCredentialsNotRestored = (bool) parameters[nameof(MServerCredentialsNotRestored)];
            }
            
            if (parameters.ContainsKey(nameof(BackupPassNotRestored)))
            {
                BackupPassNotRestored = (bool) parameters[nameof(BackupPassNotRestored)];
            }
            
            if (parameters.ContainsKey(nameof(PackagePassNotRestored)))
            {
                PackagePassNotRestored = (bool) parameters[nameof(PackagePassNotRestored)];
            }
        }

        /// <summary>
        /// IsFormBusy mirrors IsBusy for IBusyFlagSupport, and listeners learn of changes only when
        /// RaiseIsFormBusyChanged is called.
        /// </summary>
        public bool IsFormBusy => IsBusy;
        public event PropertyChangedEventHandler IsFormBusyChanged;
        public void RaiseIsFormBusyChanged() { IsFormBusyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFormBusy))); }
    }
}
