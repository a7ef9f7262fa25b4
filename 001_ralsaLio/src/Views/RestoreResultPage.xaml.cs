/*
 * A Xamarin.Forms page whose layout comes from XAML compiled at build time; the class only loads
 * that markup.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Prism.Events;
using Prism.Services;
using Prism.Mvvm;

using ralsaLio.Models;
using ralsaLio.Resources;
using ralsaLio.ViewModels;
using ralsaLio.Services;
using ralsaLio.Constants;
using ralsaLio.Utils.Attributes;

namespace ralsaLio.Views
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestoreResultPage : ContentPage
    {
        #region Constructor

        public RestoreResultPage()
        {
            // Builds the controls declared in the XAML, so it must run before any of them are
            // touched.
            InitializeComponent();
		}

        #endregion
    }
}
