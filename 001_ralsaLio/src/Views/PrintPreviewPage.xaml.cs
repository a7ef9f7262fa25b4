/*
 * Page whose layout and content come entirely from its XAML, compiled ahead of time; the
 * constructor only loads that markup.
 */
using ralsaLio.Resources;
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;

namespace ralsaLio.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [IocRegisterNavigation]
    public partial class PrintPreviewPage : ContentPage
    {
        public PrintPreviewPage()
        {
            InitializeComponent();
        }
    }
}
