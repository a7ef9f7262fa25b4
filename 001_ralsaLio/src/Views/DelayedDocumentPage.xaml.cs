/*
 * Xamarin.Forms content page whose constructor builds its XAML-defined layout through
 * InitializeComponent.
 */
using ralsaLio.Utils.Attributes;
using Xamarin.Forms;

namespace ralsaLio.Views
{
    [IocRegisterNavigation]
    public partial class DelayedDocumentPage : ContentPage
    {
        public DelayedDocumentPage()
        {
            InitializeComponent();
        }
    }
}
