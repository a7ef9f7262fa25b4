/*
 * Code-behind for a XAML page compiled at build time; its constructor only loads the markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Models;
using System.Linq.Expressions;
using ralsaLio.ViewModels.StockItemDetail;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace ralsaLio.Views.StockItemDetail.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SellingPricesTab : ContentPage
    {
        public SellingPricesTab()
        {
            // Builds the controls declared in the XAML; named elements stay null until this
            // returns.
            InitializeComponent();
        }
    }
}
