/*
 * An ImageCell for menu entries whose text colour is set to black when it is created.
 */
using Xamarin.Forms;

namespace ralsaLio.Utils.Menu
{
    public class MenuCell: ImageCell
    {
        public MenuCell()
        {
            TextColor = Color.Black;
        }
    }
}
