/*
 * Defines a Xamarin.Forms page, built on InitPageBase, with compiled XAML and the
 * IocRegisterNavigation attribute.
 */
namespace ralsaLio.Views.InitPages {
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::ralsaLio.Utils.Attributes.IocRegisterNavigation()]
    public partial class CompanyUnitSelectionPage : ralsaLio.Views.InitPages.InitPageBase {
        
        public CompanyUnitSelectionPage() {
            // Loads the XAML layout; named controls stay unset until this call runs.
            InitializeComponent();
        }
    }
}
