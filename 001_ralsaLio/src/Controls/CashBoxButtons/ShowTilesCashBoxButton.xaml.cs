/*
 * Cash box button variant that relies on the base constructor running first, then loads this
 * class's own compiled markup.
 */
using ralsaLio.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.CashBoxButtons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowTilesCashBoxButton : CashBoxButton
    {
        public ShowTilesCashBoxButton()
        {
            InitializeComponent();
        }
    }
}
