/*
 * Base for every settings tab. It gives each tab the parent page's Settings object and secure
 * storage, and defines overridable no-op hooks for loading, cleaning, preparing, validating and
 * finishing a save of settings. SetSettingsInvalidValueIfDefault lets tabs report the first
 * invalid value to the parent.
 */
using Prism.Events;
using Prism.Navigation;
using ralsaLio.Models;
using ralsaLio.ViewModels.BaseViewModels;
using System.Text;
using System.Threading.Tasks;
using ralsaLio.Constants;
using Xamarin.Essentials;
using ralsaLio.Utils;
using ralsaLio.Services;
using Xamarin.Forms;
using ralsaLio.Resources;
using ralsaLio.Repositories;
using ralsaLio.SecureStorage;
using ralsaLio.Providers;
using Velsara.Common.Extensions;
using ralsaLio.Xml;
using Velsara.Common.Services;
using ralsaLio.MultiUnitSupport;

namespace ralsaLio.ViewModels.SettingsPage.Tabs
{
    public abstract class SettingsTabPageViewModelBase
        : EditableTabPageViewModelBase<SettingsPageViewModel>
    {
        #region Properties

        private ISecureStorageService secureStorageService;
        /// <summary>
        /// Resolved from the container on first access and then cached.
        /// </summary>
        protected ISecureStorageService SecureStorageService
            => secureStorageService ?? (secureStorageService = ContainerProvider.Resolve<ISecureStorageService>());

        /// <summary>
        /// Read through the parent on every access, so a Settings object replaced on the parent is
        /// seen at once.
        /// </summary>
        public Settings Settings => ParentViewModel.Settings;

        public bool IsMPohodaSyncType => Settings.SyncType == SyncTypeEnum.MPohoda;

        #endregion

        #region Constructors

        protected SettingsTabPageViewModelBase(SettingsPageViewModel parentViewModel)
           : base(parentViewModel)
        {
        }

        #endregion

        #region Methods

        public virtual Task InitializeForm()
        {
            return Task.CompletedTask;
        }

        public virtual void CleanUnintendedSettingsChanges(Settings dbSettings)
        {
        }

        public virtual void PrepareSettingsBeforeSave()
        {
        }

        public virtual void ValidateSettingsBeforeSave(StringBuilder message)
        {
        }

        public virtual void FinishSaveSettings()
        {
        }

        public virtual Task OnSettingsPropertyChanged(string propertyName)
        {
            return Task.CompletedTask;
        }

        protected void SetSettingsInvalidValueIfDefault(SettingsInvalidValue invalidValue)
        {
            // The first reported value wins; later calls leave the parent unchanged until its
            // value is reset to None.
            if (ParentViewModel.SettingsInvalidValue != SettingsInvalidValue.None)
            {
                return;
            }

            // The tab that reports the value also becomes the parent's CurrentViewModel.
            ParentViewModel.CurrentViewModel = this;
            ParentViewModel.SettingsInvalidValue = invalidValue;
        }

        #endregion
    }
}
