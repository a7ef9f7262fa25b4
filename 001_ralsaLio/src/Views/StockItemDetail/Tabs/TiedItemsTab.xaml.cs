/*
 * Xamarin.Forms page whose content comes from XAML compiled at build time; it adds no logic.
 */
using ralsaLio.ViewModels.StockItemDetail;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.StockItemDetail.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TiedItemsTab : ContentPage
    {
        public TiedItemsTab()
        {
            // Builds the XAML-declared controls, so code using named elements must follow this
            // call.
            InitializeComponent();
        }
    }
}
