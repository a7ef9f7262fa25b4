/*
 * Builds settings tab view models for a given settings page view model.
 */
using System.Collections.Generic;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.TabProvider
{
    public interface ISettingsTabViewModelsProvider
    {
        IEnumerable<SettingsTabPageViewModelBase> GetTabViewModels(SettingsPageViewModel parentViewModel);
    }
}
