/*
 * A SearchBar subclass that adds no members; its constructor only calls the base.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class SearchBarWithoutSearchButton : SearchBar
    {
        public SearchBarWithoutSearchButton()
            : base()
        {
        }
    }
}
