/*
 * Handler signature that receives the BindablePicker and the arguments of its value change.
 */
using ralsaLio.Controls;

namespace ralsaLio.Events
{
    public delegate void ValueOfBindablePickerChangedEventHandler(BindablePicker bindablePicker, ValueOfBindablePickerChangedEventArgs eventArgs);
}
