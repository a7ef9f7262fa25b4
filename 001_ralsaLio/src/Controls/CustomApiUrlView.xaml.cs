/*
 * A stack layout whose child controls are declared in compiled XAML and built by its constructor.
 */
using ralsaLio.ViewModels.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomApiUrlView : StackLayout
    {
        public CustomApiUrlView()
        {
            // Creates the XAML-declared children; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
