/*
 * Supplies the package synchronization tab for the Package sync type, as marked by
 * IocSyncTypeDependency, inside the non-MPohoda tab list with its security and backup tabs.
 */
using ralsaLio.Constants;
using ralsaLio.Utils.Attributes;
using ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.TabProvider
{
    [IocSyncTypeDependency(SyncTypeEnum.Package)]
    public class PackageSettingsTabViewModelsProvider
        : NonMphSettingsTabViewModelsProviderBase
    {
        protected override SettingsSynchronizationTabPageViewModelBase GetSynchronizationTabPageViewModel(SettingsPageViewModel parentViewModel)
        {
            return new PackageSettingsSynchronizationTabPageViewModel(parentViewModel);
        }
    }
}
