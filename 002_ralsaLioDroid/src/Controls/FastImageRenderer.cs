/*
 * Image renderer that inherits the fast-renderer ImageRenderer without changing any behaviour.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android.FastRenderers;

namespace ralsaLio.Droid.Controls
{
    public class FastImageRenderer : ImageRenderer
    {
        public FastImageRenderer(Context context) : base(context)
        {
        }
    }
}
