/*
 * Collection view renderer that owns the static IsLongPressSuppressed flag, which LongPressEffect
 * checks before running its command. DisableLongPress raises the flag and clears it after 800 ms.
 */
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Platform.Android;

namespace ralsaLio.Droid.Controls
{
    public class LongPressDisabledDuringScrollingCollectionViewRenderer : CollectionViewRenderer
    {
        private CancellationTokenSource longPressSuppressedCancellationTokenSource; // to enable/disable long click on long-lived element
        /// <summary>
        /// Static, so one value is shared by every renderer instance and every LongPressEffect.
        /// </summary>
        internal static bool IsLongPressSuppressed;

        public LongPressDisabledDuringScrollingCollectionViewRenderer(Android.Content.Context context) : base(context)
        {
        }

        private void DisableLongPress()
        {
            // Cancel the countdown timer/counter (if any, and running:
            longPressSuppressedCancellationTokenSource?.Cancel();

            // Create CancellationTokenSource to be use to cancel
            longPressSuppressedCancellationTokenSource = new CancellationTokenSource();

            IsLongPressSuppressed = true;

            Task.Run(async () =>
            {
                // Cancelling the previous source ends its countdown early, so the flag stays
                // raised until 800 ms after the latest call.
                await Task.Delay(800, longPressSuppressedCancellationTokenSource.Token);

                if (!longPressSuppressedCancellationTokenSource.IsCancellationRequested)
                {
                    IsLongPressSuppressed = false;
                }
            }, longPressSuppressedCancellationTokenSource.Token);
        }

        protected override void Dispose(bool disposing)
        {
            // Releases the token source when the renderer is disposed.
            longPressSuppressedCancellationTokenSource?.Dispose();
            longPressSuppressedCancellationTokenSource = null;

            base.Dispose(disposing);
        }
    }
}
