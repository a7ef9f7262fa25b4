/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelayedDocumentDetailHeaderPage : ContentPage
    {
        public DelayedDocumentDetailHeaderPage()
        {
            // Builds the XAML-declared controls, which must exist before any code touches them.
            InitializeComponent();
        }
    }
}
