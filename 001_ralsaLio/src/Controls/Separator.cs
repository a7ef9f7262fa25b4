/*
 * A thin gray horizontal line: a one-unit-high, half-transparent BoxView with five units of margin
 * above and below.
 */
using Xamarin.Forms;

namespace ralsaLio.Controls
{
    public class Separator : BoxView
    {
        public Separator()
        {
            Color = Color.Gray;
            BackgroundColor = Color.Gray;
            Opacity = 0.5;
            HeightRequest = 1;
            Margin = new Thickness(0, 5, 0, 5);
        }
    }
}
