/*
 * Code-behind for a Xamarin.Forms content page whose XAML markup is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.Documents.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentListPageBase : ContentPage
    {
        public DocumentListPageBase()
        {
            // Builds the XAML content; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
