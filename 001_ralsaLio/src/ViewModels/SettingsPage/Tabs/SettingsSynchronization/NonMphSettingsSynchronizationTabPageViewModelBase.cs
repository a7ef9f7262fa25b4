/*
 * Adds what the non-MPohoda synchronization tabs share: keeping the day limit for deleting
 * documents consistent with the deletion switch, and taking a backup before the company's data is
 * deleted. DoBeforeCompanyDeleting stores the backup result. GetDeleteCompanySuccessMessage and
 * ShowDeleteCompanyResult then read that result, so they depend on it having run first.
 */
using ralsaLio.Models;
using ralsaLio.SecureStorage;
using System;
using System.Threading.Tasks;
using ralsaLio.Xml;
using Velsara.Common.Extensions;
using Velsara.Common.Services;
using ralsaLio.Resources;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Providers;
using Xamarin.Forms;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization
{
    public abstract class NonMphSettingsSynchronizationTabPageViewModelBase
        : SettingsSynchronizationTabPageViewModelBase
    {
        #region Properties

        /// <summary>
        /// Copied from CreateBackupSecured when the backup starts; decides whether the result
        /// dialog offers sharing.
        /// </summary>
        private bool IsBackupShareAllowed { get; set; }
        private BackupBeforeCompanyDeleteResult BackupResult { get; set; }

        /// <summary>
        /// Set from outside; an invalid limit only matters while deletion of synchronized documents
        /// is on.
        /// </summary>
        public bool IsDeleteDocumentsDayLimitInvalid { get; set; }

        public override bool IsFormDirty
        {
            get
            {
                if (base.IsFormDirty)
                {
                    return true;
                }

                if (Settings.DeleteSynchronizedDocuments && IsDeleteDocumentsDayLimitInvalid)
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        #region Constructors

        protected NonMphSettingsSynchronizationTabPageViewModelBase(SettingsPageViewModel parentViewModel)
            : base(parentViewModel)
        {
        }

        #endregion

        #region Methods

        public override void PrepareSettingsBeforeSave()
        {
            // The limit is kept only when deletion is on and the limit is valid; in every other
            // case it is reset to the default before saving.
            if (Settings.DeleteSynchronizedDocuments && !IsDeleteDocumentsDayLimitInvalid)
            {
                return;
            }

            if (Settings.DeleteDocumentsDayLimit != SettingsHelper.DefaultDeleteDocumentsDayLimit)
            {
                Settings.DeleteDocumentsDayLimit = SettingsHelper.DefaultDeleteDocumentsDayLimit;
            }
            else
            {
                // When the limit already equals the default, the change event is raised directly,
                // so listeners still react as if it had been reset.
                Settings.RaiseDeleteDocumentsDayLimitChanged();
            }
        }

        public override async Task OnSettingsPropertyChanged(string propertyName)
        {
            await base.OnSettingsPropertyChanged(propertyName);

            if (propertyName != nameof(Settings.DeleteSynchronizedDocuments))
            {
                return;
            }

            // Reacts only to deletion being switched on while the limit is invalid. Example: with
            // an invalid limit entered, turning deletion on replaces it with
            // SettingsHelper.DefaultDeleteDocumentsDayLimit.
            if (!Settings.DeleteSynchronizedDocuments || !IsDeleteDocumentsDayLimitInvalid)
            {
                return;
            }

            if (Settings.DeleteDocumentsDayLimit != SettingsHelper.DefaultDeleteDocumentsDayLimit)
            {
                Settings.DeleteDocumentsDayLimit = SettingsHelper.DefaultDeleteDocumentsDayLimit;
            }
            else
            {
                Settings.RaiseDeleteDocumentsDayLimitChanged();
            }
        }

        public override void CleanUnintendedSettingsChanges(Settings dbSettings)
        {
            base.CleanUnintendedSettingsChanges(dbSettings);

            if (!Settings.DeleteSynchronizedDocuments)
            {
                // With deletion off the limit is not in use, so any edit to it is replaced by the
                // stored value.
                Settings.DeleteDocumentsDayLimit = dbSettings.DeleteDocumentsDayLimit;
            }
        }

        protected override async Task<bool> DoBeforeCompanyDeleting()
        {
            BackupResult = await CreateBackup();
            // False when the user declined to continue after a failed backup, which stops the
            // deletion.
            return BackupResult.Continue;
        }

        protected override string GetDeleteCompanySuccessMessage()
        {
            var successMessage = base.GetDeleteCompanySuccessMessage();

            // Adds the backup outcome after a blank line; a test company has no backup message, so
            // nothing is added.
            if (!string.IsNullOrEmpty(BackupResult.Message))
            {
                successMessage += $"{Environment.NewLine}{Environment.NewLine}{BackupResult.Message}";
            }

            return successMessage;
        }

        protected override async Task ShowDeleteCompanyResult(string successMessage)
        {
            // Sharing is offered only when a backup file path exists and secured backups were
            // enabled when the backup started.
            if (!string.IsNullOrEmpty(BackupResult.ResultPath?.BackupPath) && IsBackupShareAllowed)
            {
                var okResult = await DependencyService.Get<IDialogService>()
                    .ShowReversedDialog(Strings.Notification, successMessage, Strings.Ok, Strings.Share);

                // A false dialog result shares the backup, with the DeleteDataButton control id
                // associated during the call.
                if (!okResult)
                {
                    await ContainerProvider.Resolve<IControlIdService>()
                        .ExecuteWithAssociatedControlId(() => DependencyService.Get<BackupServiceBase>().ShareBackup(BackupResult.ResultPath),
                                                        "DeleteDataButton");
                }
            }
            else
            {
                await base.ShowDeleteCompanyResult(successMessage);
            }
        }

        private async Task<BackupBeforeCompanyDeleteResult> CreateBackup()
        {
            IsBackupShareAllowed = CompanyCacheProvider.Settings.CreateBackupSecured;

            var backupResult = new BackupBeforeCompanyDeleteResult { Continue = true };

            // Test companies skip the backup and leave ResultPath and Message null.
            if (ParentViewModel.Company.IsTestCompany)
            {
                return backupResult;
            }

            try
            {
                BusyMessage = Strings.DatabaseBackuping;
                // The backup runs inside the storage permission container, and its file name is
                // then quoted in the message.
                backupResult.ResultPath = await PermissionContainer.DoInStoragePermissionContainer(() => DependencyService.Get<BackupServiceBase>().CreateBackup());
                backupResult.Message = string.Format(Strings.BackupBeforeDeletaDataSuccessfullyCreated,
                                                     System.IO.Path.GetFileName(backupResult.ResultPath.BackupPath));
            }
            catch (Exception ex)
            {
                ExceptionService.LogException(ex);
                backupResult.Message = Strings.BackupBeforeDeleteDataNotCreated;

                // Any exception is logged and the user is asked whether to go on without a backup;
                // a false answer sets Continue to false.
                if (!await DependencyService.Get<IDialogService>()
                    .ShowDialogAsync(Strings.Warning, Strings.ContinueBackupBeforeDeleteDataFailed, Strings.Ok, Strings.Cancel))
                {
                    backupResult.Continue = false;
                }
            }

            return backupResult;
        }

        #endregion
    }
}
