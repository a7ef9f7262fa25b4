/*
 * Drives the backup page: it shows when the last backup was made and whether it predates today,
 * and offers backup and restore commands whose availability follows the busy flag, test-company
 * status and two secured flags copied from company settings. Backup creates a file through the
 * platform backup service, offers to share it, then refreshes the last-backup time. Restore runs
 * the restore service with two progress reporters. It then either closes the active company unit
 * and opens the unit named in the result, or reloads settings, publishes change events and shows
 * the result message. Setting changes arrive through a handler registered whenever Settings is
 * assigned.
 */
using System;
using System.ComponentModel;
using Prism.Commands;
using Prism.Navigation;
using Unity;
using ralsaLio.Constants;
using ralsaLio.Events;
using ralsaLio.Events.WeakEvents;
using ralsaLio.Models;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Navigation;
using ralsaLio.Providers;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.Interfaces;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.IO;
using ralsaLio.Services.Scanner;

namespace ralsaLio.ViewModels
{
    public class BackupPageViewModel : ViewModelWithBusyFlagSupportBase, IViewModelWithNavigationService
    {
        /// <summary>
        /// Created once in the constructor and reused, so every Settings assignment registers the
        /// same delegate with the weak-event helper.
        /// </summary>
        private readonly Action<object, PropertyChangedEventArgs> settingsPropertyChangedAction;
        private Settings settings;
        private string migrationProgress;
        private DateTime? lastBackupTime;
        private bool isTestCompany;
        private bool pohodaRestrictionCreateBackup;
        private bool pohodaRestrictionRestoreBackup;
        private DelegateCommand backupCommand;
        private DelegateCommand restoreCommand;

        public INavigationService NavigationService { get; }

        private Settings Settings
        {
            get => settings;
            set
            {
                settings = value;
                // Subscribes to the newly assigned object and then copies its two secured flags,
                // so commands and texts match it at once instead of waiting for a change event.
                settings.PropertyChanged += WeakRefEventAggregator.AddHandler<PropertyChangedEventHandler>(
                    settings,
                    settingsPropertyChangedAction);

                PohodaRestrictionCreateBackup = settings.CreateBackupSecured;
                PohodaRestrictionRestoreBackup = settings.RestoreBackupSecured;
            }
        }

        public string MigrationProgress
        {
            get => migrationProgress;
            set
            {
                if (migrationProgress != value)
                {
                    migrationProgress = value;
                    RaisePropertyChanged(nameof(MigrationProgress));
                }
            }
        }

        /// <summary>
        /// Both reporters are built in the constructor; Progress&lt;T&gt; runs its callback on the
        /// synchronization context captured at that moment, so the restore service may report from
        /// any thread.
        /// </summary>
        private IProgress<string> ProgressMessageProgress { get; }

        private IProgress<string> BusyMessageProgress { get; }

        private DateTime? LastBackupTime
        {
            get => lastBackupTime;
            set
            {
                // LastBackupTime is private and raises no notification of its own; one real change
                // notifies all four bound properties derived from it.
                if (lastBackupTime != value)
                {
                    lastBackupTime = value;
                    RaisePropertyChanged(nameof(LastBackupTimeText));
                    RaisePropertyChanged(nameof(Headline));
                    RaisePropertyChanged(nameof(IsLastBackupTimeVisible));
                    RaisePropertyChanged(nameof(IsLastBackupTooOld));
                }
            }
        }

        public string LastBackupTimeText
        {
            get
            {
                if (!LastBackupTime.HasValue)
                {
                    // An empty text when no backup time is known; the headline then shows the
                    // no-backup string instead.
                    return string.Empty;
                }

                // Day and month without leading zeros, four-digit year, 24-hour time with minutes.
                return LastBackupTime.Value.ToString("d. M. yyyy HH:mm");
            }
        }

        public string Headline => LastBackupTime == null ? Strings.NoBackup : Strings.DateOfLastBackup;

        public string CreateBackupText => PohodaRestrictionCreateBackup ? Strings.BackupInstruction : Strings.CreateBackupNotAllowed;

        public string RestoreBackupText => PohodaRestrictionRestoreBackup ? Strings.RestoreInstruction : Strings.RestoreBackupNotAllowed;

        /// <summary>
        /// Hidden for test companies even when a time is known, which is why IsTestCompany also
        /// notifies this property.
        /// </summary>
        public bool IsLastBackupTimeVisible => LastBackupTime.HasValue && !IsTestCompany;

        /// <summary>
        /// Compares calendar dates only: a backup from earlier today is not too old, while one from
        /// yesterday at 23:59 is.
        /// </summary>
        public bool IsLastBackupTooOld => LastBackupTime.HasValue && LastBackupTime.Value.Date < DateTime.Today;

        public bool IsTestCompany
        {
            get => isTestCompany;
            set
            {
                if (isTestCompany != value)
                {
                    isTestCompany = value;
                    RaisePropertyChanged(nameof(IsTestCompany));
                    RaisePropertyChanged(nameof(IsLastBackupTimeVisible));
                }
            }
        }

        public bool PohodaRestrictionCreateBackup
        {
            get => pohodaRestrictionCreateBackup;
            set
            {
                // The early return means ObservesProperty re-queries the command only on real
                // changes.
                if (pohodaRestrictionCreateBackup == value)
                {
                    return;
                }

                pohodaRestrictionCreateBackup = value;

                RaisePropertyChanged(nameof(PohodaRestrictionCreateBackup));
                RaisePropertyChanged(nameof(CreateBackupText));
            }
        }

        public bool PohodaRestrictionRestoreBackup
        {
            get => pohodaRestrictionRestoreBackup;
            set
            {
                if (pohodaRestrictionRestoreBackup == value)
                {
                    return;
                }

                pohodaRestrictionRestoreBackup = value;

                RaisePropertyChanged(nameof(PohodaRestrictionRestoreBackup));
                RaisePropertyChanged(nameof(RestoreBackupText));
            }
        }

        public BackupPageViewModel(INavigationService navigationService)
        {
            settingsPropertyChangedAction = OnSettingsPropertyChanged;

            NavigationService = navigationService;

            // Read before Settings is assigned, so the flags the commands depend on are filled
            // before the commands are first created.
            IsTestCompany = CompanyCacheProvider.ActiveCompany.IsTestCompany;

            // Going through the property setter subscribes to setting changes and initializes both
            // restriction flags.
            Settings = CompanyCacheProvider.Settings;

            BusyMessageProgress = new Progress<string>(s =>
            {
                BusyMessage = s;
            });

            ProgressMessageProgress = new Progress<string>(s =>
            {
                MigrationProgress = s;
            });

            // Not awaited: the constructor only starts the lookup, and the time is set later on
            // the main thread.
            UpdateLastBackupTime();
        }

        /// <summary>
        /// Created lazily on first access; ObservesProperty makes Prism re-evaluate CanExecute
        /// whenever any of the three listed properties raises PropertyChanged.
        /// </summary>
        public DelegateCommand BackupCommand => backupCommand ??= new DelegateCommand(
            ExecuteBackupCommand,
            CanExecuteBackupCommand)
            .ObservesProperty(() => IsBusy)
            .ObservesProperty(() => IsTestCompany)
            .ObservesProperty(() => PohodaRestrictionCreateBackup);

        /// <summary>
        /// Every exception from creating or sharing is caught and shown in a dialog, and the
        /// finally block refreshes the last-backup time after success and failure alike.
        /// </summary>
        private async void ExecuteBackupCommand()
        {
            using (DoWithBusyAction())
            {
                try
                {
                    var backupService = DependencyService.Get<BackupServiceBase>();

                    var resultPath = await PermissionContainer.DoInStoragePermissionContainer(() => backupService.CreateBackup());

                    var dialogService = DependencyService.Get<IDialogService>();

                    bool shareFile = await dialogService.ShowReversedDialog(Resources.Strings.Notification,
                        string.Format(Resources.Strings.BackupSuccessfullyCreated, Path.GetFileName(resultPath.BackupPath)),
                        Resources.Strings.Ok, Resources.Strings.Share);

                    // Sharing runs only when the dialog returns false.
                    if (!shareFile)
                    {
                        await ContainerProvider.Resolve<IControlIdService>()
                            .ExecuteWithAssociatedControlId(() => backupService.ShareBackup(resultPath), "BackupButton");
                    }
                }
                catch (Exception e)
                {
                    ExceptionService.LogException(e);
                    // The exception message is inserted into the BackupFailed text so the user
                    // sees the cause.
                    await DependencyService.Get<IDialogService>()
                        .ShowDialogAsync(Resources.Strings.Error, string.Format(Strings.BackupFailed, e.Message), Resources.Strings.Ok, null);
                }
                finally
                {
                    // Also runs after a failure, so a backup file written before a later step
                    // failed is still reflected in the displayed time.
                    await UpdateLastBackupTime();
                }
            }
        }

        private bool CanExecuteBackupCommand()
        {
            return !IsBusy && !IsTestCompany && PohodaRestrictionCreateBackup;
        }

        /// <summary>
        /// Unlike backup, restore does not depend on IsTestCompany.
        /// </summary>
        public DelegateCommand RestoreCommand => restoreCommand ??= new DelegateCommand(
            ExecuteRestoreCommand,
            CanExecuteRestoreCommand)
            .ObservesProperty(() => IsBusy)
            .ObservesProperty(() => PohodaRestrictionRestoreBackup);

        private async void ExecuteRestoreCommand()
        {
            using (DoWithBusyAction())
            {
                Services.Restore.RestoreResult restoreResult = null;
                // Stays empty on other platforms; on Android the current scanner broadcast is
                // captured before the restore so FinalizeRestore can detect a change.
                string activeScannerBroadcast = string.Empty;

                if (Device.RuntimePlatform == Device.Android)
                {
                    activeScannerBroadcast = ContainerProvider.Resolve<ScannerCache>().BroadcastScanner.ScannerBroadcast;
                }

                // Captured before the restore because FinalizeRestore reloads Settings, and the
                // old value is needed to detect that admin protection was removed.
                var existsAdmin = CompanyCacheProvider.Settings.AdministrationSecured;

                // If the lambda never reaches the assignment, restoreResult stays null and the
                // null-conditional check below sends control to FinalizeRestore.
                await TryExecute(async () =>
                {
                    var restoreService = ContainerProvider.Resolve<Services.Restore.IRewriteRestoreService>();
                    // The reporters are handed over before Restore so the busy message and
                    // MigrationProgress update while it runs.
                    restoreService.Initialize(BusyMessageProgress, ProgressMessageProgress);
                    restoreResult = await restoreService.Restore();
                });

                if (restoreResult?.CompanyUnitToOpen != null)
                {
                    await OpenRestoredCompanyUnit(restoreResult);
                }
                else
                {
                    await FinalizeRestore(activeScannerBroadcast, existsAdmin, restoreResult);
                }
            }
        }

        private Task OpenRestoredCompanyUnit(Services.Restore.RestoreResult restoreResult)
        {
            return TryExecute(async () =>
            {
                // The shutter is resolved by the current sync type; the active unit is closed
                // before navigating to the selection page with the unit to open.
                await ContainerProvider.Resolve<ICompanyUnitShutter>(CompanyCacheProvider.Settings.SyncType).CloseActiveCompanyUnit();

                await NavigationService.NavigateToAsync("../CompanyUnitSelectionPage",
                    new NavigationParameters
                    {
                        {
                            "SelectCompanyUnit",
                            restoreResult.CompanyUnitToOpen
                        }
                    });
            });
        }

        private Task FinalizeRestore(string activeScannerBroadcast, bool existsAdmin, Services.Restore.RestoreResult restoreResult)
        {
            return TryExecute(async () =>
            {
                // Reassigned from the cache so the page follows the restored settings: it
                // subscribes to that object and refreshes both restriction flags.
                Settings = CompanyCacheProvider.Settings;
                EventSystem.Publish<CompanyNameChangedEvent>();

                // Publishes only when the scanner broadcast after the restore differs from the one
                // captured before it.
                if (Device.RuntimePlatform == Device.Android && activeScannerBroadcast !=
                    ContainerProvider.Resolve<BroadcastScannerService>().GetOrCreateScanner().ScannerBroadcast)
                {
                    EventSystem.Publish<ScannerBroadcastChanged>();
                }

                // Example: existsAdmin true and restored AdministrationSecured false, so the admin
                // is logged out; if both are true, nothing changes.
                if (existsAdmin && !Settings.AdministrationSecured)
                {
                    UserProvider.LogOutAdmin();
                }

                IsTestCompany = CompanyCacheProvider.ActiveCompany.IsTestCompany;

                await UpdateLastBackupTime();
                // Navigates to the result page only when the restore returned a non-empty message.
                if (!string.IsNullOrEmpty(restoreResult?.ResultMessage))
                {
                    var parameters = new NavigationParameters
                    {
                        { "RestoreResult", restoreResult.ResultMessage }
                    };

                    await NavigationService.NavigateToAsync(nameof(Views.RestoreResultPage), parameters);
                }
            });
        }

        private bool CanExecuteRestoreCommand()
        {
            return !IsBusy && PohodaRestrictionRestoreBackup;
        }

        private async Task UpdateLastBackupTime()
        {
            var backupService = DependencyService.Get<BackupServiceBase>();
            // The lookup uses the active company's cash box name, the current backup directory and
            // the backup URI from Settings.
            var lastBackupTime = await backupService.GetTimeOfLastBackup(
                CompanyCacheProvider.ActiveCompany.CashBoxName,
                backupService.GetCurrentBackupDir(),
                Settings.BackupUri);

            // The assignment is sent to the main thread because the setter raises notifications
            // for bound properties and the await may resume on another thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                LastBackupTime = lastBackupTime;
            });
        }

        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two secured flags are mirrored; other setting changes are ignored here.
            if (e.PropertyName == nameof(Settings.CreateBackupSecured))
            {
                PohodaRestrictionCreateBackup = Settings.CreateBackupSecured;
            }
            else if (e.PropertyName == nameof(Settings.RestoreBackupSecured))
            {
                PohodaRestrictionRestoreBackup = Settings.RestoreBackupSecured;
            }
        }
    }
}
