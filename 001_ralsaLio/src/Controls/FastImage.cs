/*
 * Image subclass with no behavior added to the base Image.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class FastImage : Image
    {
        public FastImage()
        {
        }
    }
}
