/*
 * Grid control whose layout is defined in its compiled XAML.
 */
using ralsaLio.Constants;
using ralsaLio.Models.Documents.IssueSlip;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.GridControls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IssueSlipGrid : Grid
	{
		public IssueSlipGrid()
		{
			// Builds the children declared in XAML; without this call the grid stays empty.
			InitializeComponent();
		}
	}
}
