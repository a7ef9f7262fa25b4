/*
 * Code-behind for a StackLayout whose children come from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Overlay : StackLayout
    {
        public Overlay()
        {
            InitializeComponent();
        }
    }
}
