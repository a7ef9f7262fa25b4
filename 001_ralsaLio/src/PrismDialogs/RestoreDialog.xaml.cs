/*
 * Code-behind for a XAML-compiled StackLayout view; the constructor loads its markup through
 * InitializeComponent.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.PrismDialogs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestoreDialog : StackLayout
    {
        public RestoreDialog()
        {
            InitializeComponent();
        }
    }

}
