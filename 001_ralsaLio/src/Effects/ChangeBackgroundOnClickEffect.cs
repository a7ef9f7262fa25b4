/*
 * Briefly shows an element's tap color as its background, then restores the previous color after a
 * short delay; an attached flag stops new taps from stacking while one is running.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ralsaLio.Effects
{
    public class ChangeBackgroundOnClickEffect : TapColorEffect
    {
        /// <summary>
        /// Milliseconds the tap color stays shown.
        /// </summary>
        private const int EffectDuration = 200;
        public static readonly BindableProperty IsOnClickBackgroudColorAppliedProperty
            = BindableProperty.CreateAttached("IsOnClickBackgroudColorApplied", typeof(bool), typeof(ChangeBackgroundOnClickEffect), false, BindingMode.OneWay);

        public static void ExecuteEffect(VisualElement visualElement)
        {
            if (visualElement is null)
            {
                return;
            }

            // Without this guard, a second tap inside the window would save the tap color as the
            // default and never restore the original.
            if (GetIsOnClickBackgroudColorApplied(visualElement))
            {
                return;
            }

            SetIsOnClickBackgroudColorApplied(visualElement, true);
            var tappedColor = GetColor(visualElement);
            var defaultColor = visualElement.BackgroundColor;
            visualElement.BackgroundColor = tappedColor;

            // When the delay finishes, the saved color is put back and the flag cleared, so the
            // next tap can apply the effect again.
            Task.Delay(EffectDuration)
                .GetAwaiter()
                .OnCompleted(() =>
                {
                    visualElement.BackgroundColor = defaultColor;
                    SetIsOnClickBackgroudColorApplied(visualElement, false);
                });
        }

        static bool GetIsOnClickBackgroudColorApplied(BindableObject view)
            => (bool)view.GetValue(IsOnClickBackgroudColorAppliedProperty);

        static void SetIsOnClickBackgroudColorApplied(BindableObject view, bool newValue)
            => view.SetValue(IsOnClickBackgroudColorAppliedProperty, newValue);
    }
}
