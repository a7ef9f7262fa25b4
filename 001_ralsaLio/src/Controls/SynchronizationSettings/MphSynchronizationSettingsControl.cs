/*
 * A XAML-backed synchronization settings control that adds no logic to its base class beyond
 * loading its compiled markup.
 */
using ralsaLio.Constants;
using ralsaLio.Resources;
using ralsaLio.Controls;
using ralsaLio.ViewModels.BaseViewModels;
using ralsaLio.ViewModels.SettingsPage;
using ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.SynchronizationSettings
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MphSynchronizationSettingsControl : SynchronizationSettingsControlBase
	{
		public MphSynchronizationSettingsControl ()
		{
			// Builds the control's elements from the paired XAML file; any elements named there
			// are unset until this call has run.
			InitializeComponent ();
		}
	}
}
