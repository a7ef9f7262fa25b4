/*
 * Code-behind for a StickyHeaderCollectionView subclass whose content is defined in compiled XAML.
 */
using ralsaLio.Models.GridRowGroups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GridPageCollectionView : StickyHeaderCollectionView
    {
        public GridPageCollectionView()
        {
            // Builds the XAML-declared content; it must run before named elements are used.
            InitializeComponent();
        }
    }
}
