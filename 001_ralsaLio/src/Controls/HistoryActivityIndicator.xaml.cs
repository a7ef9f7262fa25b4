/*
 * Code-behind for a Xamarin.Forms view whose content is declared in XAML compiled at build time.
 */
using ralsaLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoryActivityIndicator : ContentView
    {
        public HistoryActivityIndicator()
        {
            // Builds the child elements declared in the XAML, so they exist only after this call.
            InitializeComponent ();
        }
    }
}
