/*
 * Grid-based control whose constructor loads its content from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GridPageHeader : Grid
    {
        public GridPageHeader()
        {
            InitializeComponent();
        }
    }
}
