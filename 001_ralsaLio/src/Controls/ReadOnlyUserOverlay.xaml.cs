/*
 * Overlay whose constructor loads its XAML and then gives it a new ReadOnlyUserOverlayViewModel as
 * its binding context.
 */
using ralsaLio.Constants;
using ralsaLio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReadOnlyUserOverlay : Overlay
    {
        public ReadOnlyUserOverlay()
        {
            InitializeComponent();

            BindingContext = new ReadOnlyUserOverlayViewModel();
        }
    }
}
