/*
 * Shifts a colour's luminosity to produce a contrasting shade of the same hue.
 */
using Xamarin.Forms;

namespace ralsaLio.Utils.Extensions
{
    internal static class ColorExtensions
    {
        internal static Color ChangeLuminosity(this Color col, double change = 0.2)
        {
            // Light colours (luminosity 0.5 or more) get darker and darker ones get lighter: with
            // the default 0.2, a luminosity of 0.8 becomes 0.6 and 0.3 becomes 0.5.
            return Color.FromHsla(col.Hue, col.Saturation, col.Luminosity >= 0.5 ? col.Luminosity - change : col.Luminosity + change);
        }
    }
}
