/*
 * Cash box button variant: the implicit base constructor runs first, then this class loads its own
 * compiled markup.
 */
using ralsaLio.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.CashBoxButtons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeCashBoxButton : CashBoxButton
    {
        public HomeCashBoxButton()
        {
            InitializeComponent();
        }
    }
}
