/*
 * Grid-based control; its constructor builds its content from the compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Resources;
using System.Resources;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GridPageCollectionViewLayout : Grid
    {
        public GridPageCollectionViewLayout()
        {
            InitializeComponent();
        }
    }
}
