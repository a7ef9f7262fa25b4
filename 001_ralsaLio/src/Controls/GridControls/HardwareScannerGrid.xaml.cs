/*
 * XAML-compiled StackLayout whose constructor only loads its markup-defined children.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ralsaLio.Constants;

namespace ralsaLio.Controls.GridControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HardwareScannerGrid : StackLayout
    {
        public HardwareScannerGrid()
        {
            // Builds the children declared in the XAML; without it the layout stays empty.
            InitializeComponent();
        }
    }
}
