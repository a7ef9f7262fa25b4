/*
 * Code-behind for a Frame-based control; its content and layout come from compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Constants;
using ralsaLio.ViewModels.BaseViewModels;

namespace ralsaLio.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SwitchCompanyUnitButton : Frame
	{
		public SwitchCompanyUnitButton()
		{
			// Builds the XAML-defined content, which does not exist before this call.
			InitializeComponent ();
		}
	}
}
