/*
 * Code-behind for a grid page whose layout is compiled from XAML; the constructor only loads that
 * markup, and the page adds no behavior beyond its base class.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using ralsaLio.Controls.GridControls;
using ralsaLio.Models;
using ralsaLio.ViewModels.Stocks.Tabs;
using System.ComponentModel.DataAnnotations;
using AutoMapper;

namespace ralsaLio.Views.Stocks.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WarehouseDivisionsPage : Views.BaseViews.GridPageBase
    {
        public WarehouseDivisionsPage ()
        {
            InitializeComponent ();
        }
    }
}
