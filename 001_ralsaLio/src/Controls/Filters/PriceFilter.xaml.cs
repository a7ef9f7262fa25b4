/*
 * Code-behind for a XAML price filter that exposes the inherited amount-from and amount-to entries
 * under price-specific names.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.Filters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PriceFilter : PartialFilter
    {
        public MinMaxEntry PriceFromEntry { get => AmountFromEntry; }

        public MinMaxEntry PriceToEntry { get => AmountToEntry; }

        public PriceFilter()
        {
            // Loads the compiled XAML layout and builds its controls.
            InitializeComponent();
        }
    }
}
