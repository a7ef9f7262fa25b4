/*
 * Xamarin.Forms page whose only logic is loading its compiled XAML layout.
 */
using ralsaLio.Constants;
using ralsaLio.Models;
using ralsaLio.ViewModels.StockItemDetail;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.StockItemDetail.Tabs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChildItemsTab : ContentPage 
	{
		public ChildItemsTab()
		{
			// Named XAML elements stay null until this runs.
			InitializeComponent();
		}
	}
}
