/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads its XAML-defined layout.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;

namespace ralsaLio.Views
{
	[IocRegisterNavigation]
	public partial class SynchronizationPage : ContentPage
	{
		public SynchronizationPage()
		{
			InitializeComponent();
		}
	}
}
