/*
 * Grid-based control whose layout is defined in compiled XAML, with no logic of its own.
 */
using ralsaLio.Behaviors;
using ralsaLio.ViewModels.SettingsPage.Tabs.SettingsSynchronization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.SynchronizationSettings
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentDeletingSettingsControl : Grid
	{
		public DocumentDeletingSettingsControl ()
		{
			// Builds the XAML-declared children, which stay absent until this runs.
			InitializeComponent ();
		}
	}
}
