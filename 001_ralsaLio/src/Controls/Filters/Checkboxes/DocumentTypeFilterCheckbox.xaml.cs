/*
 * Filter checkbox without a converter; icon values serve directly as image sources.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls.Filters.Checkboxes
{
    public class DocumentTypeFilterCheckbox : FilterCheckbox
    {
        public override IValueConverter IconConverter => null;
    }
}
