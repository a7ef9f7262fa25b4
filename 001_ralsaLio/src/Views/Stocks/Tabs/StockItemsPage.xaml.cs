/*
 * Code-behind for a grid page that switches its toolbar between stacked and side-by-side layouts
 * as the page width crosses 360 units.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.ViewModels.Stocks.Tabs;
using ralsaLio.Controls;
using ralsaLio.Controls.GridControls;
using ralsaLio.Models;
using Xamarin.Forms.Internals;

namespace ralsaLio.Views.Stocks.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StockItemsPage : Views.BaseViews.GridPageBase
    {
        public StockItemsPage ()
        {
            InitializeComponent ();
        }
        /// <summary>
        /// The orientation checks mean the toolbar and picker are reassigned only when the width
        /// crosses the threshold, so repeated size changes on the same side leave them untouched.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // A 320-wide page stacks the toolbar vertically with the picker at the start; at 360
            // or wider it runs horizontally with the picker pushed to the end.
            if(width < 360d)
            {
                if(Toolbar.Orientation != StackOrientation.Vertical)
                {
                    Toolbar.Orientation = StackOrientation.Vertical;
                    OrderPicker.HorizontalOptions = LayoutOptions.Start;
                }
            }
            else if(Toolbar.Orientation != StackOrientation.Horizontal)
            {
                Toolbar.Orientation = StackOrientation.Horizontal;
                OrderPicker.HorizontalOptions = LayoutOptions.EndAndExpand;
            }
        }
    }
}
