/*
 * Code-behind for a Xamarin.Forms XAML page; its constructor only loads the compiled markup.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportPrintPage
    {

        public ReportPrintPage()
        {
            // Builds the controls declared in the XAML, so named elements stay unset until this
            // runs.
            InitializeComponent();
        }
    }
}
