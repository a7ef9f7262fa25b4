/*
 * Event arguments holding an old and a new value, both untyped.
 */
using System;

namespace ralsaLio.Events
{
    public class ValueOfBindablePickerChangedEventArgs : EventArgs
    {
        public object OldValue;
        public object NewValue;
    }
}
