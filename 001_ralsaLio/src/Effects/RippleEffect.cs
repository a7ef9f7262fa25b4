/*
 * Tap-color effect whose id is still chosen by TapColorEffect's platform check.
 */
using Xamarin.Forms;

namespace ralsaLio.Effects
{
    public class RippleEffect : TapColorEffect
    {
        public RippleEffect()
        {
        }
    }
}
