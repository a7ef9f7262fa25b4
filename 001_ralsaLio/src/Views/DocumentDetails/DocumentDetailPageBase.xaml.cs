using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.DocumentDetails
{
	/// <summary>
	/// Page base for document detail
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DocumentDetailPageBase : ralsaLio.Controls.ExtendedTabbedPage
	{
		/// <summary>
		/// Tabbed base page. Its Appearing and Disappearing events run the view model's initialize
		/// and finalize commands.
		/// </summary>
		public DocumentDetailPageBase()
		{
			InitializeComponent();
		}
	}
}
