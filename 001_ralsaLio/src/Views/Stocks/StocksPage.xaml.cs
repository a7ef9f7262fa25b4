/*
 * Code-behind for a tabbed page whose layout is compiled from XAML; the constructor only loads
 * that markup and adds nothing else.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Controls;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Views.Stocks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class StocksPage : TabbedPageWithAutoTabAssociation
    {
        public StocksPage()
        {
            InitializeComponent();
        }
    }
}
