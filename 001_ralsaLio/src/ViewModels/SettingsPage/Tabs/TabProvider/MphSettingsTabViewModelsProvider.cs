/*
 * Supplies the MPohoda synchronization tab for the MPohoda sync type; because it derives from
 * SettingsTabViewModelsProviderBase directly, its tab list has no security or backup tabs.
 */
using ralsaLio.Constants;
using ralsaLio.Utils.Attributes;
using ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.TabProvider
{
    [IocSyncTypeDependency(SyncTypeEnum.MPohoda)]
    public class MphSettingsTabViewModelsProvider
        : SettingsTabViewModelsProviderBase
    {
        protected override SettingsSynchronizationTabPageViewModelBase GetSynchronizationTabPageViewModel(SettingsPageViewModel parentViewModel)
        {
            return new MphSettingsSynchronizationTabPageViewModel(parentViewModel);
        }
    }
}
