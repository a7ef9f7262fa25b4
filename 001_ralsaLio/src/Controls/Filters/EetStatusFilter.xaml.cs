/*
 * Code-behind for a filter control; its constructor builds the layout from XAML that is compiled
 * at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EetStatusFilter : PartialFilter
    {
        #region Contructors

        public EetStatusFilter()
        {
            InitializeComponent();
        }

        #endregion
    }
}
