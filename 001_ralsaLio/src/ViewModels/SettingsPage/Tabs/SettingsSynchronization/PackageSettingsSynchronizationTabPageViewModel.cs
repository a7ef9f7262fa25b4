/*
 * Settings tab for package-based synchronization. It shows the package directory and manages an
 * optional package password, stored per active company unit in secure storage. It also defines
 * which documents count as unsynchronized for the base class's delete warning. InitializeForm
 * loads the directory and the stored password into OldPackagePassword. The visibility and label
 * properties are derived from that value, IsPackagePasswordChanged and Settings.IsPackageSecured.
 * Saving validates the entry fields when they are visible, then writes the new password, the old
 * one, or a record with no value assigned, and resets the editing state.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using ralsaLio.Constants;
using ralsaLio.Providers;
using ralsaLio.SecureStorage.SecurePassword;
using ralsaLio.Services;
using Velsara.Common.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

using ImageConstants = ralsaLio.Constants.ImageConstants;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.SettingsPage.Tabs.SettingsSynchronization;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Models.Documents;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization
{
    [BindViewModelToView(typeof(PackageSettingsSynchronizationTabPage))]
    public class PackageSettingsSynchronizationTabPageViewModel : NonMphSettingsSynchronizationTabPageViewModelBase
    {

        private string packageDirectory;
        private string oldPackagePassword;
        private bool isPackagePasswordChanged;
        private string packagePassword;
        private string confirmPackagePassword;
        private bool isPackagePasswordValid;

        /// <summary>
        /// Any PhSyncStatus other than the three synchronized variants counts, so the base class
        /// warns about such documents before deleting the company unit.
        /// </summary>
        protected override Func<IDocument, bool> NotSynchronizedDocumentPredicate => document =>
            document.PhSyncStatus != SyncStatusEnum.SynchronizedAndConfirmed &&
            document.PhSyncStatus != SyncStatusEnum.SynchronizedWithWarning &&
            document.PhSyncStatus != SyncStatusEnum.Synchronized;

        public string SyncText => ParentViewModel.Company.IsTestCompany
            ? Resources.Strings.SyncTextWithPackagesForTestCompany
            : Resources.Strings.SyncTextWithPackages;

        /// <summary>
        /// Evaluated on each read, so the icon reflects whether the backup service currently allows
        /// directory selection.
        /// </summary>
        public string SelectPackageDirectoryIcon => DependencyService.Get<BackupServiceBase>().IsDirectorySelectionEnabled()
            ? ImageConstants.SelectFolder
            : ImageConstants.SelectFolderDisabled;

        public string PackageDirectory
        {
            get => this.packageDirectory;
            set
            {
                if (this.packageDirectory == value) return;
                this.packageDirectory = value;
                RaisePropertyChanged(nameof(PackageDirectory));
            }
        }

        /// <summary>
        /// Holds the stored password, or null if none was loaded. Its setter refreshes the label
        /// and the visibility of the password controls and buttons that depend on it.
        /// </summary>
        public string OldPackagePassword
        {
            get => this.oldPackagePassword;
            set
            {
                if (this.oldPackagePassword == value) return;

                this.oldPackagePassword = value;
                RaisePropertyChanged(nameof(IsPackagePasswordVisible));
                RaisePropertyChanged(nameof(IsChangePackagePassButtonVisible));
                RaisePropertyChanged(nameof(IsCancelChangePackagePassButtonVisible));
                RaisePropertyChanged(nameof(PackagePasswordLabel));
            }
        }

        /// <summary>
        /// Toggled by ChangePackagePasswordCommand; true means the user is typing a replacement for
        /// a stored password.
        /// </summary>
        public bool IsPackagePasswordChanged
        {
            get => this.isPackagePasswordChanged;
            set
            {
                if (this.isPackagePasswordChanged == value) return;

                this.isPackagePasswordChanged = value;
                RaisePropertyChanged(nameof(IsPackagePasswordVisible));
                RaisePropertyChanged(nameof(IsChangePackagePassButtonVisible));
                RaisePropertyChanged(nameof(IsCancelChangePackagePassButtonVisible));
            }
        }

        public string PackagePassword
        {
            get => this.packagePassword;
            set
            {
                if (this.packagePassword == value) return;

                this.packagePassword = value;
                RaisePropertyChanged(nameof(PackagePassword));
            }
        }

        public string ConfirmPackagePassword
        {
            get => this.confirmPackagePassword;
            set
            {
                if (this.confirmPackagePassword == value) return;

                this.confirmPackagePassword = value;
                RaisePropertyChanged(nameof(ConfirmPackagePassword));
            }
        }

        public bool IsPackagePasswordValid
        {
            get => this.isPackagePasswordValid;
            set
            {
                if (this.isPackagePasswordValid == value) return;

                this.isPackagePasswordValid = value;
                RaisePropertyChanged(nameof(IsPackagePasswordValid));
            }
        }

        /// <summary>
        /// With no stored password the user is setting a first one, so the label reads Password;
        /// otherwise it reads NewPassword.
        /// </summary>
        public string PackagePasswordLabel => string.IsNullOrEmpty(this.OldPackagePassword)
            ? Resources.Strings.Password
            : Resources.Strings.NewPassword;

        /// <summary>
        /// Entry fields show when the package is secured and either no password is stored or a
        /// change was requested. For example, secured with "x" stored and not changing gives
        /// hidden; pressing change gives shown.
        /// </summary>
        public bool IsPackagePasswordVisible => this.Settings.IsPackageSecured &&
            (string.IsNullOrEmpty(this.OldPackagePassword) || IsPackagePasswordChanged);

        public bool IsChangePackagePassButtonVisible => IsPackagePassButtonVisible && !IsPackagePasswordChanged;

        public bool IsCancelChangePackagePassButtonVisible => IsPackagePassButtonVisible && IsPackagePasswordChanged;

        /// <summary>
        /// The change and cancel buttons appear only when a stored password can be replaced, and
        /// IsPackagePasswordChanged makes them mutually exclusive.
        /// </summary>
        private bool IsPackagePassButtonVisible =>
            this.Settings.IsPackageSecured && !string.IsNullOrEmpty(this.OldPackagePassword);

        /// <summary>
        /// Beyond the base check, the form is dirty in three cases. Securing is on with no stored
        /// password; securing is off while one is stored; or visible fields differ from the stored
        /// value. For example, stored "a" with fields "a"/"a" is clean, while "b"/"b" is dirty.
        /// </summary>
        public override bool IsFormDirty
        {
            get
            {
                if (base.IsFormDirty) return true;

                if (string.IsNullOrEmpty(this.OldPackagePassword))
                {
                    if (this.Settings.IsPackageSecured) return true;
                }
                else
                {
                    if (!this.Settings.IsPackageSecured) return true;
                    if (this.IsPackagePasswordVisible)
                    {
                        if (!OldPackagePassword.Equals(PackagePassword) || !OldPackagePassword.Equals(ConfirmPackagePassword)) 
                            return true;
                    }
                }

                return false;
            }
        }

        public PackageSettingsSynchronizationTabPageViewModel(SettingsPageViewModel parentViewModel) : base(parentViewModel)
        {
        }

        #region SelectPackageDirectoryCommand

        private Prism.Commands.DelegateCommand selectPackageDirectoryCommand;

        public Prism.Commands.DelegateCommand SelectPackageDirectoryCommand =>
            this.selectPackageDirectoryCommand ?? (
                this.selectPackageDirectoryCommand = new Prism.Commands.DelegateCommand(ExecuteSelectPackageDirectory, CanExecuteSelectPackageDirectory)
                    .ObservesProperty(() => IsBusy)
            );

        /// <summary>
        /// The file service picks a folder for the package directory token, then the displayed path
        /// is reloaded. IsBusy blocks re-entry and is reset in finally even if selection throws.
        /// </summary>
        private async void ExecuteSelectPackageDirectory()
        {
            IsBusy = true;
            try
            {
                await DependencyService.Get<IFileService>().SelectDirectory(StorageItemToken.PackageDirToken);
                await LoadPackageDirectory();
            }
            finally
            {
                IsBusy = false;
            }
        }

        private bool CanExecuteSelectPackageDirectory()
        {
            return !IsBusy;
        }

        #endregion

        #region ChangePackagePasswordCommand

        private Prism.Commands.DelegateCommand changePackagePasswordCommand;

        public Prism.Commands.DelegateCommand ChangePackagePasswordCommand =>
            this.changePackagePasswordCommand ?? (
                this.changePackagePasswordCommand = new Prism.Commands.DelegateCommand(ExecuteChangePackagePassword, CanExecuteChangePackagePasswordCommand)
                    .ObservesProperty(() => IsBusy)
            );

        /// <summary>
        /// Clears both entry fields and flips the mode, so the same command starts and cancels a
        /// change; cancelling discards whatever was typed.
        /// </summary>
        private void ExecuteChangePackagePassword()
        {
            this.PackagePassword = this.ConfirmPackagePassword = null;
            this.IsPackagePasswordChanged = !this.IsPackagePasswordChanged;
        }

        private bool CanExecuteChangePackagePasswordCommand()
        {
            return !IsBusy;
        }
        #endregion

        /// <summary>
        /// Base initialization runs first. A missing stored record for the active company unit
        /// leaves OldPackagePassword null.
        /// </summary>
        public override async Task InitializeForm()
        {
            await base.InitializeForm();
            await LoadPackageDirectory();
            PackageSecurePassword pass = await this.SecureStorageService.LoadPackagePasswordAsync(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id);
            this.OldPackagePassword = pass?.Value;
        }

        private async Task LoadPackageDirectory()
        {
            // Only UWP reads the path; on other platforms PackageDirectory keeps its current
            // value. The service call and the assignment run on the main thread.
            if (Device.RuntimePlatform == Device.UWP)
            {
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    var directory = this.PackageDirectory =
                        await DependencyService.Get<IPackageService>().GetPackagesPath(false);
                    return directory;
                });
            }
        }

        /// <summary>
        /// Skipped when the fields are hidden, because the stored password is kept then. An empty
        /// password is reported before a mismatch. Each problem appends text to message and passes
        /// its SettingsInvalidValue to SetSettingsInvalidValueIfDefault.
        /// </summary>
        public override void ValidateSettingsBeforeSave(StringBuilder message)
        {
            if (!this.IsPackagePasswordVisible)
                return;

            if (string.IsNullOrEmpty(this.PackagePassword))
            {
                message.ExtendText(Resources.Strings.PassIsNullOrEmpty);
                SetSettingsInvalidValueIfDefault(Constants.SettingsInvalidValue.PackagePass);
            }
            else if (!this.IsPackagePasswordValid)
            {
                message.ExtendText(Resources.Strings.PassDoesNotMatch);
                SetSettingsInvalidValueIfDefault(Constants.SettingsInvalidValue.PackagePassMatch);
            }
        }

        /// <summary>
        /// The package password is the only state this tab saves itself.
        /// </summary>
        public override Task ExecuteSaveViewModelState()
        {
            return SavePackagePassword();
        }

        /// <summary>
        /// Visibility depends on IsPackageSecured, so it is re-raised here. Turning security off
        /// also discards typed passwords and leaves change mode.
        /// </summary>
        public override async Task OnSettingsPropertyChanged(string propertyName)
        {
            await base.OnSettingsPropertyChanged(propertyName);

            if (propertyName == nameof(this.Settings.IsPackageSecured))
            {
                RaisePropertyChanged(nameof(IsPackagePasswordVisible));
                RaisePropertyChanged(nameof(IsChangePackagePassButtonVisible));
                RaisePropertyChanged(nameof(IsCancelChangePackagePassButtonVisible));

                if (!this.Settings.IsPackageSecured)
                {
                    this.PackagePassword = this.ConfirmPackagePassword = null;
                    this.IsPackagePasswordChanged = false;
                }
            }
        }

        /// <summary>
        /// When the package is not secured, a record with no Value assigned is saved. When it is
        /// secured, visible fields win over the stored password: stored "a" and not changing writes
        /// "a" again, while changing to "b" writes "b". Afterwards OldPackagePassword takes the
        /// saved value and the fields reset.
        /// </summary>
        private async Task SavePackagePassword()
        {
            PackageSecurePassword packagePass = new PackageSecurePassword();
            if (this.Settings.IsPackageSecured)
            {
                packagePass.Value = this.IsPackagePasswordVisible ? this.PackagePassword : this.OldPackagePassword;
            }
            await this.SecureStorageService.SavePackagePasswordAsync(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id, packagePass);
            this.OldPackagePassword = packagePass.Value;
            this.PackagePassword = this.ConfirmPackagePassword = null;
            this.IsPackagePasswordChanged = false;
        }
    }
}
