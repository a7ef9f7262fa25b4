/*
 * Code-behind for a XAML-compiled filter control whose constructor only loads its markup through
 * InitializeComponent.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DateFilter : PartialFilter
    {
        public DateFilter()
        {
            InitializeComponent();
        }
    }
}
