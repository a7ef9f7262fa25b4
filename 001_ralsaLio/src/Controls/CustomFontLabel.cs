/*
 * Subclasses Label without adding any members or behaviour to it.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class CustomFontLabel : Label
    {
        public CustomFontLabel()
        {

        }
    }
}
