/*
 * Base for the tab providers of each sync type. GetTabViewModels yields the company, EET and
 * documents tabs, then the subclass's synchronization tab, in that order. Because it is an
 * iterator, it builds new tab view models on every enumeration and caches none.
 */
using ralsaLio.Utils.Attributes;
using ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization;
using System.Collections.Generic;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.TabProvider
{
    [IocRegisterIncludingInterfacesAsMultiInstance]
    public abstract class SettingsTabViewModelsProviderBase
        : ISettingsTabViewModelsProvider
    {
        protected abstract SettingsSynchronizationTabPageViewModelBase GetSynchronizationTabPageViewModel(SettingsPageViewModel parentViewModel);

        public virtual IEnumerable<SettingsTabPageViewModelBase> GetTabViewModels(SettingsPageViewModel parentViewModel)
        {
            yield return new SettingsCompanyTabPageViewModel(parentViewModel);
            yield return new SettingsEetTabPageViewModel(parentViewModel);
            yield return new SettingsDocumentsTabPageViewModel(parentViewModel);
            yield return GetSynchronizationTabPageViewModel(parentViewModel);
        }
    }
}
