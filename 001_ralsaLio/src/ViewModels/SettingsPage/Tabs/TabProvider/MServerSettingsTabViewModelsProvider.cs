/*
 * Supplies the MServer synchronization tab for the MServer sync type, as marked by
 * IocSyncTypeDependency; the inherited tab list adds the security and backup tabs after it.
 */
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.SecureStorage;
using ralsaLio.Services;
using ralsaLio.Utils;
using ralsaLio.Utils.Attributes;
using ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.TabProvider
{
    [IocSyncTypeDependency(SyncTypeEnum.MServer)]
    public class MServerSettingsTabViewModelsProvider
        : NonMphSettingsTabViewModelsProviderBase
    {
        protected override SettingsSynchronizationTabPageViewModelBase GetSynchronizationTabPageViewModel(SettingsPageViewModel parentViewModel)
        {
            return new MServerSettingsSynchronizationTabPageViewModel(parentViewModel);
        }
    }
}
