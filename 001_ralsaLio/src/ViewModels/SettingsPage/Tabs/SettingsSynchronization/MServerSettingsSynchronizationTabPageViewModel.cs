/*
 * Edits the synchronization settings used with an MServer: the company's cash box name, the server
 * address and port kept on the active company unit, and the server credentials kept in secure
 * storage. Loading reads the credentials and snapshots them, so the form starts clean. IsFormDirty
 * compares the edited values against the stored company, the unit and that snapshot. Validation
 * checks the cash box name for duplicates, then the port, then the combined URI. Saving writes the
 * company, then the company unit if any of its fields changed, and finally always writes the
 * credentials and refreshes the snapshot.
 */
using ralsaLio.Models;
using ralsaLio.SecureStorage;
using ralsaLio.SecureStorage.ServerCredentials;
using System;
using System.Threading.Tasks;
using ralsaLio.Xml;
using Velsara.Common.Extensions;
using ralsaLio.Resources;
using ralsaLio.MultiUnitSupport.Duplication;
using Velsara.Common.Services;
using ralsaLio.Constants;
using System.Text;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.SettingsPage.Tabs.SettingsSynchronization;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Providers;
using ralsaLio.Utils;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.Models.Documents;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization
{
    [BindViewModelToView(typeof(MserverSettingsSynchronizationTabPage))]
    public class MServerSettingsSynchronizationTabPageViewModel
        : NonMphSettingsSynchronizationTabPageViewModelBase
    {
        #region Fields

        private IActiveCompanyUnitCache activeCompanyUnitCache;
        private string serverUserName;
        private string serverPassword;

        #endregion

        #region Properties

        /// <summary>
        /// Resolved from the container on first use and cached for the life of the view model.
        /// </summary>
        public IActiveCompanyUnitCache ActiveCompanyUnitCache
            => activeCompanyUnitCache ?? (activeCompanyUnitCache = ContainerProvider.Resolve<IActiveCompanyUnitCache>());

        /// <summary>
        /// Any document whose PhSyncStatus is neither SynchronizedAndConfirmed nor
        /// SynchronizedWithWarning counts as not yet synchronized.
        /// </summary>
        protected override Func<IDocument, bool> NotSynchronizedDocumentPredicate
        {
            get
            {
                return x => x.PhSyncStatus != SyncStatusEnum.SynchronizedAndConfirmed
                    && x.PhSyncStatus != SyncStatusEnum.SynchronizedWithWarning;
            }
        }

        public Company Company => ParentViewModel.Company;

        public string ServerUserName
        {
            get { return serverUserName; }
            set
            {
                if (serverUserName == value)
                {
                    return;
                }

                serverUserName = value;
                RaisePropertyChanged(nameof(ServerUserName));
            }
        }
        /// <summary>
        /// Credentials as last loaded or saved; IsFormDirty compares the fields against these to
        /// detect edits.
        /// </summary>
        private string PreviousServerUserName { get; set; }

        public string ServerPassword
        {
            get { return serverPassword; }
            set
            {
                if (serverPassword == value)
                {
                    return;
                }

                serverPassword = value;
                RaisePropertyChanged(nameof(ServerPassword));
            }
        }
        private string PreviousServerPassword { get; set; }

        public override bool IsFormDirty
        {
            get
            {
                if (base.IsFormDirty)
                {
                    return true;
                }

                if (IsCashBoxNameChanged())
                {
                    return true;
                }

                // Null and empty are treated alike, so a credential loaded as null and shown as an
                // empty entry does not mark the form dirty.
                if ((PreviousServerUserName ?? string.Empty) != (ServerUserName ?? string.Empty))
                {
                    return true;
                }

                if ((PreviousServerPassword ?? string.Empty) != (ServerPassword ?? string.Empty))
                {
                    return true;
                }

                return false;
            }
        }

        #endregion

        #region Constructors

        public MServerSettingsSynchronizationTabPageViewModel(SettingsPageViewModel parentViewModel)
            : base(parentViewModel)
        {
        }

        #endregion

        #region Methods

        #region Public

        public override async Task ExecuteSaveViewModelState()
        {
            // Captured before saving, because SaveCashBoxNameToCompany copies the name into the
            // active company and a later comparison would then report no change.
            var isCashBoxNameChanged = IsCashBoxNameChanged();
            if (isCashBoxNameChanged)
            {
                SaveCashBoxNameToCompany();
            }

            var isAnyChanged = false;

            if (isCashBoxNameChanged)
            {
                // Reads the name back from the active company, so it must run after
                // SaveCashBoxNameToCompany or the unit would get the old name.
                UpdateCashBoxNameInCompanyUnit();
                isAnyChanged = true;
            }

            // Each update call sits before the || so it always runs; with the operands swapped,
            // short-circuiting would skip the port update once the address had changed.
            isAnyChanged = UpdateMServerAddressInCompanyUnit() || isAnyChanged;
            isAnyChanged = UpdateMServerPortInCompanyUnit() || isAnyChanged;
            if (isAnyChanged)
            {
                // The unit is written once, and only when at least one of its fields changed.
                await SaveCompanyUnit();
            }

            // Credentials are written on every save, whether they changed or not.
            await SaveMServerCredentials();
        }

        public override async Task InitializeForm()
        {
            await base.InitializeForm();

            await LoadMServerCredentials();
        }

        public override void ValidateSettingsBeforeSave(StringBuilder message)
        {
            ValidateCashBoxName(message);
            ValidateMServerPort(message);
            ValidateMServerUri(message);
        }

        #endregion

        #region Private

        private void ValidateCashBoxName(StringBuilder message)
        {
            if (!IsCashBoxNameChanged())
            {
                return;
            }

            // Checking is bracketed by StartChecking and StopChecking; the finally block ends it
            // even when an exception other than the duplicate one escapes.
            var activeCompanyUnitDuplicationChecker = ContainerProvider.Resolve<INonMphCompanyUnitDuplicationChecker>();

            activeCompanyUnitDuplicationChecker.StartChecking();
            try
            {
                activeCompanyUnitDuplicationChecker.ThrowIfExistsCompanyUnitDuplication(Company);
            }
            catch (DuplicateCompanyUnitException)
            {
                // A duplicate becomes a validation message quoting the edited name and marks
                // CashBoxName as the invalid value if none is recorded yet.
                message.ExtendText(string.Format(Strings.CompanyUnitWithCashBoxNameAlreadyExists, Company.CashBoxName));
                SetSettingsInvalidValueIfDefault(SettingsInvalidValue.CashBoxName);
            }
            finally
            {
                activeCompanyUnitDuplicationChecker.StopChecking();
            }
        }

        private void ValidateMServerPort(StringBuilder message)
        {
            if (NetValidationUtils.IsPort(Settings.ServerPort))
            {
                return;
            }

            message.ExtendText(Strings.PortOutOfRange);
            SetSettingsInvalidValueIfDefault(SettingsInvalidValue.ServerPort);
        }

        private void ValidateMServerUri(StringBuilder message)
        {
            // Address and port are checked together; on failure the message shows the URI as
            // GetMServerUri builds it from them.
            if (SynchronizationHelper.CheckMServerUri(Settings.ServerAddress, Settings.ServerPort))
            {
                return;
            }

            var mServerUriForMessage = SynchronizationHelper.GetMServerUri(Settings.ServerAddress, Settings.ServerPort);
            message.ExtendText(string.Format(Strings.NotValidUriForMServer, mServerUriForMessage));
            SetSettingsInvalidValueIfDefault(SettingsInvalidValue.ServerAddress);
        }

        private async Task LoadMServerCredentials()
        {
            // Credentials are keyed by the active company unit's Id.
            var mserverServerCredentials = await SecureStorageService.LoadMserverServerCredentialsAsync(ActiveCompanyUnitCache.ActiveCompanyUnit.Id);
            ServerUserName = mserverServerCredentials.UserName;
            ServerPassword = mserverServerCredentials.Password;
            // Snapshotting after load keeps freshly loaded credentials from counting as changes.
            SetPreviousServerCredentials();
        }

        private void UpdateCashBoxNameInCompanyUnit()
        {
            ActiveCompanyUnitCache.ActiveCompanyUnit.CashBoxName = CompanyCacheProvider.ActiveCompany.CashBoxName;
        }

        private void SaveCashBoxNameToCompany()
        {
            CompanyCacheProvider.ActiveCompany.CashBoxName = Company.CashBoxName;
            ContainerProvider.Resolve<CompanyRepository>().InsertOrUpdate(CompanyCacheProvider.ActiveCompany);
        }

        private bool UpdateMServerAddressInCompanyUnit()
        {
            if (!IsMServerAddressChanged())
            {
                return false;
            }

            ActiveCompanyUnitCache.ActiveCompanyUnit.MServerAddress = Settings.ServerAddress;
            return true;
        }

        private bool UpdateMServerPortInCompanyUnit()
        {
            if (!IsMServerPortChanged())
            {
                return false;
            }

            ActiveCompanyUnitCache.ActiveCompanyUnit.MServerPort = Settings.ServerPort;
            return true;
        }

        private Task SaveCompanyUnit()
        {
            return ContainerProvider.Resolve<ICompanyUnitUpdater>().UpdateCompanyUnit(ActiveCompanyUnitCache.ActiveCompanyUnit);
        }

        private async Task SaveMServerCredentials()
        {
            var mserverServerCredentials = new MserverServerCredentials
            {
                CompanyUnitId = ActiveCompanyUnitCache.ActiveCompanyUnit.Id,
                UserName = ServerUserName,
                Password = ServerPassword
            };

            await SecureStorageService.SaveMServerServerCredentialsAsync(mserverServerCredentials);
            // After the write the snapshot matches the fields, so IsFormDirty no longer reports
            // the credentials.
            SetPreviousServerCredentials();
        }

        private void SetPreviousServerCredentials()
        {
            PreviousServerUserName = ServerUserName;
            PreviousServerPassword = ServerPassword;
        }

        private bool IsCashBoxNameChanged()
        {
            // Compares the edited company held by the parent with the cached active company.
            return Company.CashBoxName != CompanyCacheProvider.ActiveCompany.CashBoxName;
        }

        private bool IsMServerAddressChanged()
        {
            // Settings holds the edited address; the unit holds the stored one.
            return Settings.ServerAddress != ActiveCompanyUnitCache.ActiveCompanyUnit.MServerAddress;
        }

        private bool IsMServerPortChanged()
        {
            return Settings.ServerPort != ActiveCompanyUnitCache.ActiveCompanyUnit.MServerPort;
        }

        #endregion

        #endregion
    }
}
