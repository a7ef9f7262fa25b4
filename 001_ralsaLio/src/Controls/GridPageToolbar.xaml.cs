/*
 * StackLayout-based control whose constructor loads its content from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GridPageToolbar : StackLayout
    {
        public GridPageToolbar()
        {
            InitializeComponent();
        }
    }
}
