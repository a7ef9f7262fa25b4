/*
 * Code-behind for a content page whose XAML layout is compiled at build time and which adds no
 * logic of its own.
 */
using ralsaLio.ViewModels.Hardware.TabPages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Hardware.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HardwarePrinterTabPage : ContentPage
	{
		public HardwarePrinterTabPage ()
		{
			// Builds the XAML-declared controls, so named elements stay null until this call runs.
			InitializeComponent ();
		}
	}
}
