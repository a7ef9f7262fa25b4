/*
 * Code-behind for a page whose XAML markup is compiled at build time and loaded on construction.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views.StockItemDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Utils.Attributes.IocRegisterNavigation]
    public partial class StockItemDetailPage
    {
        public StockItemDetailPage()
        {
            // Builds the XAML element tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
