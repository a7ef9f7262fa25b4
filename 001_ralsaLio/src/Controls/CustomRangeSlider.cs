/*
 * Subclasses RangeSlider, adding nothing beyond calling its base constructor.
 */
namespace ralsaLio.Controls
{
    public class CustomRangeSlider : Xamarin.RangeSlider.Forms.RangeSlider
    {
        public CustomRangeSlider() : base()
        {

        }
    }
}
