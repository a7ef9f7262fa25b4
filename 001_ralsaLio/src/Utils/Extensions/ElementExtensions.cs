/*
 * Attaches touch effects to Xamarin.Forms elements, first removing any earlier effect of the same
 * kind so repeated calls never stack duplicates.
 */
using ralsaLio.Effects;
using System.Windows.Input;
using Xamarin.Forms;

namespace ralsaLio.Utils.Extensions
{
    internal static class ElementExtensions
    {
        internal static void AddShortPressEffect(this Element element, ICommand command, object commandParameter = null)
        {
            if (element is null) return;
            element.Effects.RemoveWhere(effect => effect is ShortPressEffect);

            // A null command only removes the existing short-press effect, and a null parameter
            // leaves any earlier CommandParameterProperty value in place.
            if (command is null) return;
            element.Effects.Add(new ShortPressEffect());
            element.SetValue(ShortPressEffect.CommandProperty, command);

            if (commandParameter is null) return;
            element.SetValue(ShortPressEffect.CommandParameterProperty, commandParameter);
        }

        internal static void AddTapColorEffect(this Element element, Color color)
        {
            if (element is null) return;

            // Matches by the resolved effect's runtime type, then adds the new instance and sets
            // the colour.
            var effect = Effect.Resolve(TapColorEffect.TapColorEffectId);
            element.Effects.RemoveWhere(e => e.GetType() == effect.GetType());
            element.Effects.Add(effect);
            element.SetValue(TapColorEffect.ColorProperty, color);
        }
    }
}
