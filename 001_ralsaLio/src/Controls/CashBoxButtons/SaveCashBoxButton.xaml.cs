/*
 * Cash box button variant whose constructor loads its own compiled markup after the base
 * constructor has run.
 */
using ralsaLio.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.CashBoxButtons
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SaveCashBoxButton : CashBoxButton
    {
        public SaveCashBoxButton()
        {
            InitializeComponent();
        }
    }
}
