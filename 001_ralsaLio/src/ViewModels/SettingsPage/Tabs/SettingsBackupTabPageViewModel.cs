/*
 * Settings tab for the backup options and the backup password, which is kept in secure storage
 * under the active company unit's id rather than in the settings. InitializeForm loads the stored
 * password into OldBackupPassword and sets the protection switch to match it without asking for
 * confirmation. Three values drive what the page shows: whether protection is on, whether a
 * password is stored, and whether change mode is on. The parent page calls
 * ValidateSettingsBeforeSave and PrepareSettingsBeforeSave before it writes the settings, then
 * calls ExecuteSaveViewModelState, which writes the password.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.SecureStorage.SecurePassword;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.SettingsPage.Tabs;
using Velsara.Common.Extensions;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.SettingsPage.Tabs
{
    /// <summary>
    /// Settings tab for backups: the backup folder, backup before synchronization, deleting old
    /// backups and the backup password, which is kept in secure storage per company unit.
    /// </summary>
    [BindViewModelToView(typeof(SettingsBackupTabPage))]
    public class SettingsBackupTabPageViewModel
        : SettingsTabPageViewModelBase
    {
        private string backupPassword;
        private string confirmBackupPassword;
        private string oldBackupPassword;
        private bool isBackupPasswordValid;
        private bool isBackupPasswordChanged;
        private bool isBackupPasswordActivated;
        /// <summary>
        /// Raised only while InitializeForm sets the switch from the stored state, so
        /// OnIsBackupPasswordActivatedChanged shows no warning dialog then.
        /// </summary>
        private bool isTurnOffBackupSecurityWarningDialogDisabled;
        private DelegateCommand selectBackupDirectoryCommand;
        private DelegateCommand changeBackupPasswordCommand;

        public string BackupPassword
        {
            get => backupPassword;
            set
            {
                if (backupPassword == value) return;
                backupPassword = value;
                RaisePropertyChanged();
            }
        }

        public string ConfirmBackupPassword
        {
            get => confirmBackupPassword;
            set
            {
                if (confirmBackupPassword == value) return;
                confirmBackupPassword = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The password stored for the unit; null when backups are not protected.
        /// </summary>
        private string OldBackupPassword
        {
            get => oldBackupPassword;
            set
            {
                if (oldBackupPassword == value) return;
                oldBackupPassword = value;
                // The property is private and is not bound, so only the bound properties that read
                // it are raised.
                RaisePropertyChanged(nameof(IsBackupPasswordVisible));
                RaisePropertyChanged(nameof(IsChangeBackupPassButtonVisible));
                RaisePropertyChanged(nameof(IsCancelChangeBackupPassButtonVisible));
                RaisePropertyChanged(nameof(BackupPasswordLabel));
            }
        }

        /// <summary>
        /// Set by the view's password comparison.
        /// </summary>
        public bool IsBackupPasswordValid
        {
            get => isBackupPasswordValid;
            set
            {
                if (isBackupPasswordValid == value) return;
                isBackupPasswordValid = value;
                RaisePropertyChanged();
            }
        }

        private bool IsBackupPasswordChanged
        {
            get => isBackupPasswordChanged;
            set
            {
                if (isBackupPasswordChanged == value) return;
                isBackupPasswordChanged = value;
                // BackupPasswordLabel is not raised here because it depends only on
                // OldBackupPassword.
                RaisePropertyChanged(nameof(IsBackupPasswordVisible));
                RaisePropertyChanged(nameof(IsChangeBackupPassButtonVisible));
                RaisePropertyChanged(nameof(IsCancelChangeBackupPassButtonVisible));
            }
        }

        /// <summary>
        /// Turning the protection off by hand asks for confirmation; cancelling turns it back on.
        /// </summary>
        public bool IsBackupPasswordActivated
        {
            get => isBackupPasswordActivated;
            set
            {
                if (isBackupPasswordActivated == value) return;
                isBackupPasswordActivated = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsBackupPasswordVisible));
                RaisePropertyChanged(nameof(IsChangeBackupPassButtonVisible));
                RaisePropertyChanged(nameof(IsCancelChangeBackupPassButtonVisible));
                // The handler is async void, so the setter returns before the user answers the
                // dialog, and the switch reads off while the dialog is open.
                OnIsBackupPasswordActivatedChanged();
            }
        }

        /// <summary>
        /// Example: with protection on and a password stored, the entries stay hidden until change
        /// mode is on. With no password stored, they show as soon as protection is on.
        /// </summary>
        public bool IsBackupPasswordVisible => IsBackupPasswordActivated && (string.IsNullOrEmpty(OldBackupPassword) || IsBackupPasswordChanged);

        /// <summary>
        /// Shared part of the change and cancel button conditions: both need protection on and a
        /// stored password, and change mode decides which of the two appears.
        /// </summary>
        private bool IsBackupPassButtonVisible => IsBackupPasswordActivated && !string.IsNullOrEmpty(OldBackupPassword);

        public bool IsChangeBackupPassButtonVisible => IsBackupPassButtonVisible && !IsBackupPasswordChanged;

        public bool IsCancelChangeBackupPassButtonVisible => IsBackupPassButtonVisible && IsBackupPasswordChanged;

        public string BackupPasswordLabel => !string.IsNullOrEmpty(OldBackupPassword) ? Strings.NewPassword : Strings.Password;

        /// <summary>
        /// On Android the editable folder row and the scrollable row exclude each other. On UWP
        /// only the scrollable row can show, and on other platforms neither row shows.
        /// </summary>
        public bool IsBackupDirectoryVisible => Device.RuntimePlatform == Device.Android
            && DependencyService.Get<BackupServiceBase>().IsBackupDirEditable() && Settings.CreateBackupSecured;

        public bool IsScrollableBackupDirectoryVisible => Device.RuntimePlatform.In(Device.Android, Device.UWP)
            && (!DependencyService.Get<BackupServiceBase>().IsBackupDirEditable() || !Settings.CreateBackupSecured);

        public string SelectDirectoryIcon => DependencyService.Get<BackupServiceBase>().IsDirectorySelectionEnabled() && Settings.CreateBackupSecured
            ? ImageConstants.SelectFolder
            : ImageConstants.SelectFolderDisabled;

        /// <summary>
        /// ObservesProperty re-checks CanExecute only when IsBusy changes. Changes to
        /// CreateBackupSecured are raised by hand in OnSettingsPropertyChanged.
        /// </summary>
        public DelegateCommand SelectBackupDirectoryCommand => selectBackupDirectoryCommand ??= new DelegateCommand(ExecuteSelectBackupDirectory, CanExecuteSelectBackupDirectory)
            .ObservesProperty(() => IsBusy);

        public DelegateCommand ChangeBackupPasswordCommand => changeBackupPasswordCommand ??= new DelegateCommand(ExecuteChangeBackupPassword, CanExecuteChangeBackupPassword)
            .ObservesProperty(() => IsBusy);

        /// <summary>
        /// Dirty when the protection switch and the stored password disagree, or when the shown
        /// entries differ from the stored password.
        /// </summary>
        public override bool IsFormDirty
        {
            get
            {
                if (base.IsFormDirty) return true;

                // Examples: no stored password with the switch on is dirty. A stored password with
                // the switch off is dirty. A stored password with the switch on and change mode
                // off is clean.
                if (string.IsNullOrEmpty(OldBackupPassword))
                {
                    return IsBackupPasswordActivated;
                }

                if (!IsBackupPasswordActivated) return true;

                // OldBackupPassword cannot be null here. In change mode, typing the stored
                // password into both entries still counts as clean.
                return IsBackupPasswordVisible
                    && (!OldBackupPassword.Equals(BackupPassword) || !OldBackupPassword.Equals(ConfirmBackupPassword));
            }
        }

        public SettingsBackupTabPageViewModel(SettingsPageViewModel parentViewModel)
           : base(parentViewModel)
        {
        }

        public override async Task InitializeForm()
        {
            await base.InitializeForm();

            // Clears change mode and the entries first, so a reset does not keep half-typed
            // passwords.
            IsBackupPasswordChanged = false;
            BackupPassword = ConfirmBackupPassword = null;
            // The result may be null when nothing is stored for the unit, which leaves
            // OldBackupPassword null.
            var pass = await SecureStorageService.LoadBackupPasswordAsync(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id);
            OldBackupPassword = pass?.Value;

            // Switched from the stored state, so no confirmation is asked for.
            isTurnOffBackupSecurityWarningDialogDisabled = true;
            IsBackupPasswordActivated = !string.IsNullOrEmpty(OldBackupPassword);
            isTurnOffBackupSecurityWarningDialogDisabled = false;
        }

        public override void ValidateSettingsBeforeSave(StringBuilder message)
        {
            // The password is checked only when its entries are shown. When protection is on and
            // the stored password is kept, the entries are not checked.
            if (IsBackupPasswordVisible)
            {
                if (string.IsNullOrEmpty(BackupPassword))
                {
                    message.ExtendText(Strings.PassIsNullOrEmpty);
                    SetSettingsInvalidValueIfDefault(SettingsInvalidValue.BackupPass);
                }
                else if (!IsBackupPasswordValid)
                {
                    message.ExtendText(Strings.PassDoesNotMatch);
                    SetSettingsInvalidValueIfDefault(SettingsInvalidValue.BackupPassMatch);
                }
            }

            // The number of backups to keep must be from 1 to the default maximum.
            if (Settings.DeleteBackups
                && (Settings.BackupsToKeep < 1 || Settings.BackupsToKeep > SettingsHelper.DefaultNumberOfBackupsToKeep))
            {
                // The number is not checked when deleting old backups is off, because turning that
                // option off resets the number to the default in OnSettingsPropertyChanged.
                message.ExtendText(Strings.MaxNumberOfBackupsInvalidRange);
                SetSettingsInvalidValueIfDefault(SettingsInvalidValue.BackupToKeep);
            }
        }

        public override void CleanUnintendedSettingsChanges(Settings dbSettings)
        {
            base.CleanUnintendedSettingsChanges(dbSettings);
            // The edited copy gets the default folder here as it would on save, so an empty folder
            // alone does not make IsFormDirty report changes.
            SetDefaultBackupDirectoryIfEmpty();
        }

        /// <summary>
        /// An empty backup folder is stored as the platform default, so saved settings always name one.
        /// </summary>
        public override void PrepareSettingsBeforeSave()
        {
            base.PrepareSettingsBeforeSave();
            SetDefaultBackupDirectoryIfEmpty();
        }

        /// <summary>
        /// Stores the new password when its entries are shown, keeps the stored one otherwise, and
        /// clears it when the protection is off.
        /// </summary>
        public override async Task ExecuteSaveViewModelState()
        {
            // When protection is off, Value is left unassigned, and that object is what gets saved
            // for the unit.
            var backupPass = new BackupSecurePassword();
            if (IsBackupPasswordActivated)
            {
                backupPass.Value = IsBackupPasswordVisible ? BackupPassword : OldBackupPassword;
            }

            await SecureStorageService.SaveBackupPasswordAsync(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id, backupPass);
            // The form now matches what was stored: the entries are cleared and change mode is
            // off, so IsFormDirty no longer reports password changes.
            OldBackupPassword = backupPass.Value;
            BackupPassword = ConfirmBackupPassword = null;
            IsBackupPasswordChanged = false;
        }

        public override async Task OnSettingsPropertyChanged(string propertyName)
        {
            await base.OnSettingsPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(Settings.CreateBackupSecured):
                    RaisePropertyChanged(nameof(IsBackupDirectoryVisible));
                    RaisePropertyChanged(nameof(IsScrollableBackupDirectoryVisible));
                    RaisePropertyChanged(nameof(SelectDirectoryIcon));
                    // Both commands' CanExecute read CreateBackupSecured, which the commands do
                    // not observe on their own.
                    SelectBackupDirectoryCommand.RaiseCanExecuteChanged();
                    ChangeBackupPasswordCommand.RaiseCanExecuteChanged();
                    break;
                case nameof(Settings.DeleteBackups):
                    if (!Settings.DeleteBackups)
                    {
                        // Example: a user enters 0 backups to keep and then turns deletion off.
                        // The value goes back to the default, so the hidden bad number is neither
                        // validated nor saved.
                        Settings.BackupsToKeep = SettingsHelper.DefaultNumberOfBackupsToKeep;
                    }
                    break;
            }
        }

        public override void OnParentPropertyChanged(string propertyName)
        {
            base.OnParentPropertyChanged(propertyName);

            // ResetForm replaces the whole Settings object, so the properties that read it are
            // raised again for the new copy.
            if (propertyName == nameof(ParentViewModel.Settings))
            {
                RaisePropertyChanged(nameof(IsBackupDirectoryVisible));
                RaisePropertyChanged(nameof(IsScrollableBackupDirectoryVisible));
                RaisePropertyChanged(nameof(SelectDirectoryIcon));
            }
        }

        /// <summary>
        /// A backup password that could not be restored opens the password entries, when backups
        /// are allowed.
        /// </summary>
        public override void OnParentNavigatedTo(INavigationParameters parameters)
        {
            base.OnParentNavigatedTo(parameters);

            if (parameters.ContainsKey("SettingsNotRestored"))
            {
                // The parameter is a flags value, so a bitwise test is used to find the backup
                // password flag among any others.
                var settingsInvalidValue = (SettingsInvalidValue)parameters["SettingsNotRestored"];
                if ((settingsInvalidValue & SettingsInvalidValue.BackupPass) == SettingsInvalidValue.BackupPass
                    && Settings.CreateBackupSecured)
                {
                    // Turning the switch on asks for no confirmation. With no stored password,
                    // this makes the password entries visible at once.
                    IsBackupPasswordActivated = true;
                }

                // The full flag set is passed on, not only the backup password flag.
                SetSettingsInvalidValueIfDefault(settingsInvalidValue);
            }
        }

        private async void OnIsBackupPasswordActivatedChanged()
        {
            // Example: the user turns protection off and presses Cancel. Setting the switch back
            // on runs this method again with protection on, so no second dialog appears.
            if (!IsBackupPasswordActivated && !isTurnOffBackupSecurityWarningDialogDisabled)
            {
                var confirmed = await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Warning, Strings.TurnOffBackupSecurityConfirmation, Strings.Ok, Strings.Cancel);
                if (!confirmed)
                {
                    IsBackupPasswordActivated = true;
                    return;
                }

                // The stored password stays in secure storage until the next save.
                BackupPassword = ConfirmBackupPassword = null;
                IsBackupPasswordChanged = false;
            }
        }

        private async void ExecuteSelectBackupDirectory()
        {
            try
            {
                // An empty uri means the user cancelled.
                var (uri, path) = await DependencyService.Get<IFileService>().SelectDirectory(StorageItemToken.BackupDirToken);
                if (string.IsNullOrEmpty(uri))
                {
                    return;
                }

                Settings.BackupUri = uri;
                Settings.BackupDirectory = path;
            }
            catch (NotImplementedException)
            {
                await DependencyService.Get<IDialogService>().ShowDialogAsync(Strings.Notification, Strings.SelectBackupLocationNotSupported, Strings.Ok);
            }
        }

        private bool CanExecuteSelectBackupDirectory() => !IsBusy && Settings.CreateBackupSecured;

        /// <summary>
        /// Toggles the change mode; entering or leaving it starts with empty entries.
        /// </summary>
        private void ExecuteChangeBackupPassword()
        {
            BackupPassword = ConfirmBackupPassword = null;
            // The same command enters and leaves change mode, and the two visible buttons follow
            // IsBackupPasswordChanged.
            IsBackupPasswordChanged = !IsBackupPasswordChanged;
        }

        private bool CanExecuteChangeBackupPassword() => !IsBusy && Settings.CreateBackupSecured;

        private void SetDefaultBackupDirectoryIfEmpty()
        {
            if (string.IsNullOrEmpty(Settings.BackupDirectory))
            {
                // The folder path comes from the platform's backup service. BackupUri is not
                // changed here.
                Settings.BackupDirectory = DependencyService.Get<BackupServiceBase>().GetDefaultBackupDir();
            }
        }
    }
}
