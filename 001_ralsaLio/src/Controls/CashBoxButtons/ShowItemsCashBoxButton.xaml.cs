/*
 * Cash box button variant: base construction happens first, and then this subclass's compiled
 * markup is loaded on top.
 */
using ralsaLio.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.CashBoxButtons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowItemsCashBoxButton : CashBoxButton
    {
        public ShowItemsCashBoxButton()
        {
            InitializeComponent();
        }
    }
}
