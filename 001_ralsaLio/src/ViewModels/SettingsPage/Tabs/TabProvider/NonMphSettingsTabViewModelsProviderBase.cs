/*
 * Extends the base tab sequence for non-MPohoda sync types: the four base tabs are yielded first,
 * then security and backup, so the synchronization tab stays fourth and backup comes last.
 */
using ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization;
using System.Collections.Generic;

namespace ralsaLio.ViewModels.SettingsPage.Tabs.TabProvider
{
    public abstract class NonMphSettingsTabViewModelsProviderBase
        : SettingsTabViewModelsProviderBase
    {
        public override IEnumerable<SettingsTabPageViewModelBase> GetTabViewModels(SettingsPageViewModel parentViewModel)
        {
            foreach (var tabViewModel in base.GetTabViewModels(parentViewModel))
            {
                yield return tabViewModel;
            }

            yield return new SettingsSecurityTabPageViewModel(parentViewModel);
            yield return new SettingsBackupTabPageViewModel(parentViewModel);
        }
    }
}
