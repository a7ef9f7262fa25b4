/*
 * Backs the synchronization tab for the MPohoda sync type. It derives straight from
 * SettingsSynchronizationTabPageViewModelBase, so it lacks the backup and day-limit handling of
 * the non-MPohoda tabs. It only shows the user name read from secure storage for the active
 * company unit.
 */
using ralsaLio.Models;
using ralsaLio.SecureStorage;
using System;
using System.Threading.Tasks;
using ralsaLio.Xml;
using Velsara.Common.Extensions;
using ralsaLio.Resources;
using ralsaLio.MultiUnitSupport.Duplication;
using Velsara.Common.Services;
using ralsaLio.Constants;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.SettingsPage.Tabs.SettingsSynchronization;
using ralsaLio.Repositories.CompanyDatabase;
using ralsaLio.MultiUnitSupport;
using ralsaLio.Models.Documents;
using ralsaLio.Providers;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization
{
    [BindViewModelToView(typeof(MphSettingsSynchronizationTabPage))]
    public class MphSettingsSynchronizationTabPageViewModel
        : SettingsSynchronizationTabPageViewModelBase
    {
        #region Fields

        private string mphUserName;

        #endregion

        #region Properties

        /// <summary>
        /// Documents whose PhSyncStatus is neither SynchronizedAndConfirmed nor
        /// SynchronizedWithWarning count as not synchronized.
        /// </summary>
        protected override Func<IDocument, bool> NotSynchronizedDocumentPredicate
        {
            get
            {
                return x => x.PhSyncStatus != SyncStatusEnum.SynchronizedAndConfirmed
                    && x.PhSyncStatus != SyncStatusEnum.SynchronizedWithWarning;
            }
        }

        public string MphUserName
        {
            get { return mphUserName; }
            set
            {
                if (mphUserName == value)
                {
                    return;
                }

                mphUserName = value;
                RaisePropertyChanged(nameof(MphUserName));
            }
        }

        #endregion

        #region Constructors

        public MphSettingsSynchronizationTabPageViewModel(SettingsPageViewModel parentViewModel)
            : base(parentViewModel)
        {
        }

        #endregion

        #region Methods

        public override async Task InitializeForm()
        {
            await base.InitializeForm();

            // Only the user name is taken from the loaded credentials; the password is not kept.
            var mphServerCredentials = await SecureStorageService.LoadMphServerCredentialsAsync(ContainerProvider.Resolve<IActiveCompanyUnitCache>().ActiveCompanyUnit.Id);
            MphUserName = mphServerCredentials.UserName;
        }

        public override Task ExecuteSaveViewModelState()
        {
            // Nothing is written here, so changes to MphUserName are not persisted by this tab.
            return Task.CompletedTask;
        }

        protected override Task<bool> DoBeforeCompanyDeleting()
        {
            // Lets company deletion go ahead at once, with no backup step.
            return Task.FromResult(true);
        }

        #endregion
    }
}
