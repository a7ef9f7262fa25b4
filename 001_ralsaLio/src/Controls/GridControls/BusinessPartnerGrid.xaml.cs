/*
 * Grid-based control whose content comes from its compiled XAML, which the constructor loads.
 */
using ralsaLio.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ralsaLio.Controls.GridControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessPartnerGrid : Grid
    {
        public BusinessPartnerGrid()
        {
            // Loads the markup's children; without this call the grid stays empty.
            InitializeComponent();
        }
    }
}
