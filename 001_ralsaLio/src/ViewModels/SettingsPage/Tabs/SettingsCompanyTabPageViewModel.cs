/*
 * Exposes the parent settings page's company to the company tab view; the tab holds no state of
 * its own, so its save step does nothing.
 */
using System.Threading.Tasks;
using ralsaLio.Models;
using ralsaLio.ViewModels.Attributes;
using ralsaLio.Views.SettingsPage.Tabs;

namespace ralsaLio.ViewModels.SettingsPage.Tabs
{
    /// <summary>
    /// Settings tab that shows the active company's data; it edits nothing.
    /// </summary>
    [BindViewModelToView(typeof(SettingsCompanyTabPage))]
    public class SettingsCompanyTabPageViewModel
        : SettingsTabPageViewModelBase
    {
        /// <summary>
        /// Read through the parent on every access, so the tab always shows whichever company the
        /// parent currently holds.
        /// </summary>
        public Company Company => ParentViewModel.Company;

        public SettingsCompanyTabPageViewModel(SettingsPageViewModel parentViewModel)
           : base(parentViewModel)
        {
        }

        public override Task ExecuteSaveViewModelState()
        {
            // Completes at once, because the tab has nothing a save would need to write.
            return Task.CompletedTask;
        }
    }
}
