/*
 * Declares the code-behind half of a partial Xamarin.Forms page whose content is defined in XAML
 * compiled at build time.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms.Xaml;
using static ralsaLio.Constants.ImageConstants;
using static ralsaLio.Resources.Links;
using static ralsaLio.Resources.Strings;

namespace ralsaLio.Views
{
    [IocRegisterNavigation]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage
    {
        public HelpPage()
        {
            // Builds the page's elements from its XAML; nothing declared in the markup exists
            // until this runs.
            InitializeComponent();
        }
    }
}
