/*
 * Xamarin.Forms page whose constructor only loads its XAML markup and which carries the
 * IocRegisterNavigation attribute.
 */
using System.Diagnostics.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ralsaLio.Controls.AboutPage;
using ralsaLio.Resources;
using ralsaLio.ViewModels;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Prism.Mvvm;
using ralsaLio.Constants;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Views
{
    [IocRegisterNavigation]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            // Builds the controls declared in the paired XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
