/*
 * Defines a tabbed page whose tabs and layout come from its paired, compiled XAML markup.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Views
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelayedDocumentDetailPage : Xamarin.Forms.TabbedPage
    {
        public DelayedDocumentDetailPage()
        {
            // Builds the XAML-defined tabs; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
