/*
 * Code-behind for a compiled-XAML PartialFilter control that adds no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhSyncStatusFilter : PartialFilter
    {
        public PhSyncStatusFilter()
        {
            // Builds the elements declared in the XAML, which stay unset until this runs.
            InitializeComponent();
        }
    }
}
