/*
 * Code-behind for a page whose layout is built by its compiled XAML.
 */
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.BaseViews {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GridPageBase : Xamarin.Forms.ContentPage {
        public GridPageBase()
            : base() {
            InitializeComponent();
        }
    }
}
