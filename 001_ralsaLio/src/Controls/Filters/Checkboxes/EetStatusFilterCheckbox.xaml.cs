/*
 * Filter checkbox translating icon values through an EetStatusIconConverter, created lazily on
 * first read and then reused.
 */
using ralsaLio.Converters;
using Xamarin.Forms;

namespace ralsaLio.Controls.Filters.Checkboxes
{
    public class EetStatusFilterCheckbox : FilterCheckbox
    {
        IValueConverter iconConverter;
        public override IValueConverter IconConverter => iconConverter ?? (iconConverter = new EetStatusIconConverter());
    }
}
