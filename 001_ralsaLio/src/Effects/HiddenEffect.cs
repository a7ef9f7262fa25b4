/*
 * Routing effect resolved as ralsaLioEffects.HiddenEffect, paired with an attached IsHidden flag
 * that defaults to false and is read and written through static accessors.
 */
using Xamarin.Forms;

namespace ralsaLio.Effects
{
    public class HiddenEffect : RoutingEffect
    {
        public static readonly BindableProperty IsHiddenProperty =
        BindableProperty.CreateAttached("IsHidden", typeof(bool), typeof(HiddenEffect), false);

        public HiddenEffect() : base($"ralsaLioEffects.HiddenEffect") { }
        public static bool GetIsHidden(BindableObject view) => (bool)view.GetValue(IsHiddenProperty);
        public static void SetIsHidden(BindableObject view, bool value) => view.SetValue(IsHiddenProperty, value);
    }
}
