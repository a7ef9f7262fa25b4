/*
 * A Grid whose contents are declared in its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentItemEditForm : Grid
    {
        public DocumentItemEditForm()
        {
            // Loads the XAML-declared children; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
