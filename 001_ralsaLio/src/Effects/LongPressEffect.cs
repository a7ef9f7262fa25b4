/*
 * Routing effect resolved as ralsaLioEffects.LongPressEffect, carrying an ICommand and a parameter
 * as attached properties on the target view; both default to null.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace ralsaLio.Effects
{
    public class LongPressEffect : RoutingEffect
    {
        /// <summary>
        /// Read back through GetCommand; returns null on any view where it was never set.
        /// </summary>
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command",
                typeof(ICommand),
                typeof(LongPressEffect),
                (object)null);

        /// <summary>
        /// Untyped value stored beside the command; GetCommandParameter returns it unchanged.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter",
                typeof(object),
                typeof(LongPressEffect),
                (object)null);

        /// <summary>
        /// The literal id must stay equal to the shared group name plus the class name for the
        /// effect to resolve.
        /// </summary>
        public LongPressEffect() : base($"ralsaLioEffects.LongPressEffect") { }
        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }
        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }
        public static object GetCommandParameter(BindableObject view)
        {
            return (object)view.GetValue(CommandParameterProperty);
        }
        public static void SetCommandParameter(BindableObject view, object value)
        {
            view.SetValue(CommandParameterProperty, value);
        }
    }
}
