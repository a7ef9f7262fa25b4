/*
 * Code-behind for a cash-box button subclass; its constructor only loads the compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.CashBoxButtons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasketCashBoxButton : CashBoxButton
    {
        public BasketCashBoxButton()
        {
            InitializeComponent();
        }
    }
}
