/*
 * Code-behind for a XAML page built on GridPageBase and marked with IocRegisterNavigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Utils.Attributes.IocRegisterNavigation]
	public partial class DelayedDocumentsListPage : BaseViews.GridPageBase
    {
		public DelayedDocumentsListPage ()
		{
			// Loads the compiled XAML layout; named controls are null until this runs.
			InitializeComponent ();
		}
	}
}
